/*
 * Each map route point holds weighted links to successor points, and each link caches how many
 * steps it is from a given target point. Bots call GetRandomSuccessorToTarget to pick a weighted
 * random next point that still leads to a target. On the first query for a target, a breadth-first
 * walk from a point near that target fills the cache for every link. In the map editor each point
 * also keeps a mirror point at (-X, -Y, Z). Link edits, probabilities, positions, layers and
 * deletion on one point are repeated on its mirror.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Utils;
using Engine.Renderer;
using Engine.MathEx;

#endregion

namespace Modules.CaptureTheFlag
{
	[ExtendedFunctionalityDescriptor( "Modules.CaptureTheFlag.RoutePointExtendedFunctionalityDescriptor, Modules.CaptureTheFlag.RoutePoint.Editor" )]
	public partial class RoutePoint : MapObject
	{
		#region Types

		public partial class RoutePointCollectionItem : IComparable<RoutePointCollectionItem>
		{
			/// <summary>
			/// Set to true whenever a route point is created or destroyed in the map editor.
			/// </summary>
			public static bool Invalidate;

			[FieldSerialize( "origin" )]
			public readonly RoutePoint origin;
			[FieldSerialize( "successor" )]
			readonly RoutePoint _successor;
			/// <summary>
			/// The mirror of origin; its Successors hold the mirrored copy of this link.
			/// </summary>
			[FieldSerialize( "_mirror" )]
			readonly RoutePoint _mirror;
			/// <summary>
			/// Lazily resolved mirrored link; the mirror property sets it on both links at once.
			/// </summary>
			RoutePointCollectionItem mirrorInternal;

			[FieldSerialize( "probability" )]
			float probability = 1.0f;

			/// <summary>
			/// Keyed by the route point chosen near a target. The value is the number of steps left
			/// after taking this link, or -1 when the link does not lead there.
			/// </summary>
			public readonly Dictionary<RoutePoint, int> stepsToTarget = new Dictionary<RoutePoint, int>();

			[Browsable( false )]
			public RoutePoint Successor
			{
				get { return _successor; }
			}

			/// <summary>
			/// Finds the link on _mirror whose successor is the mirror of _successor. The loop does
			/// not break, so the last match is kept.
			/// </summary>
			RoutePointCollectionItem mirror
			{
				get
				{
					if( mirrorInternal == null )
					{
						foreach( var item in _mirror.Successors )
						{
							if( item.Successor == _successor.mirrorInternal )
							{
								mirrorInternal = item;
								item.mirrorInternal = this;
							}
						}
					}
					return mirrorInternal;
				}
			}

			/// <summary>
			/// Setting a probability also sets it on the mirrored link, so both halves of the map
			/// stay weighted alike.
			/// </summary>
			[DefaultValue( 1.0f )]
			public float Probability
			{
				get { return probability; }
				set
				{
					probability = value;
					mirror.probability = value;
				}
			}

			public override string ToString()
			{
				return "Probability: " + Probability.ToString();
			}

			/// <summary>
			/// Orders links by ascending probability, as used by List.Sort in
			/// GetRandomSuccessorToTarget.
			/// </summary>
			public int CompareTo( RoutePointCollectionItem that )
			{
				if( Probability < that.Probability )
					return -1;
				if( Probability > that.Probability )
					return 1;
				return 0;
			}

			/// <summary>
			/// Looks for a cached entry whose key point matches target within Delta. If there is
			/// none, it runs CalculatePathToTarget once and looks again. With no point near the
			/// target, nothing is cached and the result is false.
			/// </summary>
			public bool IsSuccessorToTarget( Vec3 target )
			{
				KeyValuePair<RoutePoint, int>[] result = null;

				foreach( var pair in stepsToTarget )
				{
					Vec3 pairSourcePos = pair.Key.Position;
					if( pairSourcePos.Equals( target, Delta ) )
					{
						result = new KeyValuePair<RoutePoint, int>[] { pair };
						break;
					}
				}

				if( result == null )
				{
					CalculatePathToTarget( target );

					foreach( var pair in stepsToTarget )
					{
						Vec3 pairSourcePos = pair.Key.Position;
						if( pairSourcePos.Equals( target, Delta ) )
						{
							result = new KeyValuePair<RoutePoint, int>[] { pair };
							break;
						}
					}
				}

				if( result == null )
					return false;

				if( result.Length <= 0 )
					return false;

				return result[ 0 ].Value != -1;
			}

			/// <summary>
			/// Breadth-first walk from a random point within 10 units of target, following only
			/// links that exist in both directions. Example for the chain A-B-C, with A nearest:
			/// B-&gt;A gets 0 and C-&gt;B gets 1, while A-&gt;B and B-&gt;C get -1.
			/// </summary>
			static void CalculatePathToTarget( Vec3 target )
			{
				List<KeyValuePair<RoutePoint, int>> steps = new List<KeyValuePair<RoutePoint, int>>();

				KeyValuePair<RoutePoint, int> currStep = default( KeyValuePair<RoutePoint, int> );

				RoutePoint nearestPoint = (RoutePoint)SearchRandomCloseTo( target );

				if( nearestPoint == null )
					return;

				steps.Add( new KeyValuePair<RoutePoint, int>( nearestPoint, 0 ) );

				for( int n = 0;; n++ )
				{
					if( n >= steps.Count )
						break;

					currStep = steps[ n ];

					foreach( var item in currStep.Key.Successors )
					{
						// Skips links already walked back over and links into the start point, so
						// the walk never turns around.
						if( item.stepsToTarget.ContainsKey( nearestPoint ) || item._successor == nearestPoint )
							continue;

						// A neighbour is reached only if it links back to the current point. That
						// reverse link is the one that records the distance.
						foreach( var colItem in ( (RoutePoint)item._successor ).Successors )
						{
							if( colItem._successor == currStep.Key )
							{
								bool containsItem = false;
								foreach( var step in steps )
								{
									if( step.Key == item._successor )
									{
										containsItem = true;
										break;
									}
								}
								if( !containsItem )
									steps.Add( new KeyValuePair<RoutePoint, int>( (RoutePoint)item._successor, currStep.Value + 1 ) );

								// A zero-probability link is marked unreachable, so
								// GetRandomSuccessorToTarget never picks it.
								if( colItem.Probability > 0 )
									colItem.stepsToTarget.Add( nearestPoint, currStep.Value );
								else
									colItem.stepsToTarget.Add( nearestPoint, -1 );

								break;
							}
						}
					}
				}

				// Every link still without an entry for this start point is marked -1, so later
				// lookups hit the cache instead of walking again.
				foreach( var point in RoutePoint.routePoints )
				{
					foreach( var item in point.Successors )
					{
						if( !item.stepsToTarget.ContainsKey( nearestPoint ) )
							item.stepsToTarget.Add( nearestPoint, -1 );
					}
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Tolerance used when matching a target position against cached key points.
		/// </summary>
		public const float Delta = 10.0f;

		[FieldSerialize( "successors" )]
		readonly List<RoutePointCollectionItem> successors = new List<RoutePointCollectionItem>();
		[FieldSerialize( "mirror" )]
		RoutePoint mirrorInternal;
		bool isDestroying;
		EditorAlignmentMethods previousEditorAlignmentMethod;
		object previousEditorLayer;

		[TypeField]
		RoutePointType type;

		/// <summary>
		/// Built on the first SearchRandomCloseTo call and reset to null when the map is destroyed.
		/// </summary>
		public static List<RoutePoint> routePoints;

		#endregion

		#region Propertiess

		public RoutePointType Type
		{
			get { return type; }
		}

		[TypeConverter( typeof( CollectionTypeConverter ) )]
		public ReadOnlyCollection<RoutePointCollectionItem> Successors
		{
			get { return successors.AsReadOnly(); }
		}

		#endregion

		#region New Methods

		/// <summary>
		/// Returns false for a duplicate link. That also ends the mutual call: the mirror's
		/// AddSuccessor calls back here, finds the link already added, and stops. It needs
		/// mirrorInternal on both points.
		/// </summary>
		public bool AddSuccessor( RoutePoint successor )
		{
			foreach( var item in Successors )
			{
				if( item.Successor == successor )
					return false;
			}

			successors.Add( new RoutePointCollectionItem( this, successor, mirrorInternal ) );
			mirrorInternal.AddSuccessor( successor.mirrorInternal );
			return true;
		}

		public bool RemoveSuccessor( RoutePoint successor )
		{
			RoutePointCollectionItem itemToRemove = null;

			foreach( var item in Successors )
			{
				if( item.Successor == successor )
				{
					itemToRemove = item;
					break;
				}
			}

			if( itemToRemove != null && successors.Remove( itemToRemove ) )
			{
				// The same mutual call as in AddSuccessor; it stops because this link is already
				// gone when the mirror calls back.
				mirrorInternal.RemoveSuccessor( successor.mirrorInternal );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns a random point within 10 units of position, or null if none is that close.
		/// </summary>
		public static RoutePoint SearchRandomCloseTo( Vec3 position )
		{
			if( routePoints == null )
			{
				routePoints = new List<RoutePoint>();

				Map.Instance.Destroying += delegate
				{
					routePoints = null;
				};

				foreach( Entity entity in Map.Instance.Children )
				{
					if( entity is RoutePoint )
						routePoints.Add( (RoutePoint)entity );
				}
			}

			List<RoutePoint> points = new List<RoutePoint>();

			foreach( RoutePoint point in routePoints )
			{
				// A squared length of 100 means a distance of 10.
				if( ( point.Position - position ).LengthSqr() <= 100 )
					points.Add( point );
			}

			if( points.Count > 0 )
				return points[ World.Instance.Random.Next( points.Count ) ];

			return null;
		}

		/// <summary>
		/// Weighted choice among links that lead to target. Example: weights 1 and 3 give a total
		/// of 4. A factor of 0.5 makes that 2; subtracting 1 leaves 1 and subtracting 3 leaves -2,
		/// so the second link is picked.
		/// </summary>
		public RoutePoint GetRandomSuccessorToTarget( Vec3 target )
		{
			List<RoutePointCollectionItem> list = new List<RoutePointCollectionItem>();
			foreach( var item in Successors )
			{
				if( item.IsSuccessorToTarget( target ) )
					list.Add( item );
			}

			if( list.Count <= 0 )
				return null;

			float totalProbability = 0.0f;
			list.Sort();
			list.ForEach( x => { totalProbability += x.Probability; } );

			totalProbability *= World.Instance.Random.NextFloat();
			RoutePointCollectionItem finalSuccessor = null;
			foreach( var item in list )
			{
				finalSuccessor = item;
				totalProbability -= item.Probability;

				if( totalProbability <= 0 )
					break;
			}

			// If the total never drops to zero or below, the last (highest-weight) link is
			// returned.
			return finalSuccessor.Successor;
		}

		#endregion

		#region Override Entity's Methods

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );

			if( !EngineApp.Instance.IsMapEditor )
				return;

			RoutePointCollectionItem.Invalidate = true;

			if( mirrorInternal == null )
			{
				// Mirror creation runs only in the editor, for points that do not already have
				// one.
				mirrorInternal = (RoutePoint)Entities.Instance.Create( Type, Map.Instance );

				var pos = Position;
				mirrorInternal.Position = new Vec3( -pos.X, -pos.Y, pos.Z );

				// Linked back before PostCreate, so the mirror's own OnPostCreate sees a mirror
				// and does not create a third point.
				mirrorInternal.mirrorInternal = this;

				mirrorInternal.PostCreate();
			}
		}

		protected override void OnSetTransform( ref Vec3 pos, ref Quat rot, ref Vec3 scl )
		{
			base.OnSetTransform( ref pos, ref rot, ref scl );

			if( !EngineApp.Instance.IsMapEditor )
				return;

			if( mirrorInternal == null || !mirrorInternal.IsPostCreated || mirrorInternal.IsSetDeleted )
				return;

			Vec3 mirrorPos = new Vec3( -pos.X, -pos.Y, pos.Z );
			Vec3 mirrorPosBefore = mirrorInternal.Position;
			// Setting the mirror's position calls back into this method on the mirror. The
			// tolerance check stops that call once the positions agree.
			if( !mirrorPosBefore.Equals( mirrorPos, 0.001f ) )
				mirrorInternal.Position = mirrorPos;
		}

		protected override void OnDestroy()
		{
			// Set first, so that a pending deferred deletion of this point by its mirror is
			// skipped.
			isDestroying = true;

			if( EngineApp.Instance.IsMapEditor )
			{
				RoutePointCollectionItem.Invalidate = true;

				// Removing the links can change the collection being looped over (a point linked
				// to its own mirror), so the loops go over a copy of it.
				if( mirrorInternal != null && mirrorInternal.IsPostCreated && !mirrorInternal.IsSetDeleted && !IsSetDeleted )
				{
					try
					{
						foreach( var item in new List<RoutePointCollectionItem>( Successors ) )
						{
							( (RoutePoint)item.Successor ).RemoveSuccessor( this );
						}
					}
					catch( InvalidOperationException )
					{
					}

					try
					{
						foreach( var item in new List<RoutePointCollectionItem>( mirrorInternal.Successors ) )
						{
							( (RoutePoint)item.Successor ).RemoveSuccessor( mirrorInternal );
						}
					}
					catch( InvalidOperationException )
					{
					}

					RoutePoint mirror = mirrorInternal;
					// The mirror is deleted from the engine tick, on the second tick after this
					// call. The handler then removes itself.
					int ticksLeft = 2;
					EngineApp.TickDelegate tick = null;
					tick = delegate( float delta )
					{
						ticksLeft--;
						if( ticksLeft != 0 )
							return;

						EngineApp.Instance.Tick -= tick;

						if( !mirror.isDestroying )
							mirror.SetDeleted();
					};
					EngineApp.Instance.Tick += tick;
				}
			}

			base.OnDestroy();
		}

		protected override void OnRender( Camera camera )
		{
			base.OnRender( camera );

			if( !EngineApp.Instance.IsMapEditor )
				return;

			EngineApp.Instance.ScreenGuiRenderer.AddText( "F",
				AspectRatio.Correct( RendererWorld.Instance.DefaultCamera.ProjectToScreenCoordinates( Position ), false ),
				HorizontalAlign.Center, VerticalAlign.Bottom, new ColorValue( 1, 0, 0 ) );

			if( previousEditorAlignmentMethod != EditorAlignmentMethod )
			{
				previousEditorAlignmentMethod = EditorAlignmentMethod;

				if( mirrorInternal != null && mirrorInternal.IsPostCreated && !mirrorInternal.IsSetDeleted )
				{
					// The mirror's alignment is reset to the default rather than copied. Its
					// previous value is set too, so the mirror does not pass the change back.
					mirrorInternal.previousEditorAlignmentMethod = mirrorInternal.EditorAlignmentMethod = default( EditorAlignmentMethods );
				}
			}

			if( previousEditorLayer != EditorLayer )
			{
				previousEditorLayer = EditorLayer;

				if( mirrorInternal != null && mirrorInternal.IsPostCreated && !mirrorInternal.IsSetDeleted )
				{
					mirrorInternal.EditorLayer = EditorLayer;
				}
			}
		}

		#endregion
	}
}
