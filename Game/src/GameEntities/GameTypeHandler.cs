using System;
using System.Globalization;
using Engine;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Renderer;
using Engine.UISystem;

namespace GameEntities
{
	/// <summary>The rules of the game played on a map: the object the player points at, and the
	/// listeners of <see cref="DeliverConditionalImage"/>, which choose the image shown for an object.</summary>
	public class GameTypeHandler
	{
		public delegate void DeliverConditionalImageDelegate( MapObject obj, ref string[] typeNames, ref ColorValue color );

		public event DeliverConditionalImageDelegate DeliverConditionalImage;

		MapObject emphasizedObject;

		public MapObject EmphasizedObject
		{
			get { return emphasizedObject; }
			set { emphasizedObject = value; }
		}

		/// <summary>The image usage type names and colour to show for the object (what the game's
		/// display of an object asks; the listeners choose).</summary>
		public void GetConditionalImage( MapObject obj, ref string[] typeNames, ref ColorValue color )
		{
			if( DeliverConditionalImage != null )
				DeliverConditionalImage( obj, ref typeNames, ref color );
		}
	}

	/// <summary>The real-time strategy game: the player casts the spells of the magician he plays and
	/// points at the map in its game window: <see cref="ObjectSelected"/> tells of each object he selects.</summary>
	public class RTSGameTypeHandler : GameTypeHandler
	{
		public delegate void ObjectSelectedDelegate( MapObject obj );

		public static event ObjectSelectedDelegate ObjectSelected;

		/// <summary>The player selects the object.</summary>
		public void SelectObject( MapObject obj )
		{
			if( ObjectSelected != null )
				ObjectSelected( obj );
		}

		/// <summary>Casts the player's spell of that index: at once, or, when it needs a target or a
		/// place, made the magician's active spell.</summary>
		public void DoSpell( string spellIndex )
		{
			MagicianUnit magician = PlayerAvatar.AssociatedObject as MagicianUnit;
			int index;
			if( magician == null || !int.TryParse( spellIndex, NumberStyles.Integer, CultureInfo.InvariantCulture, out index ) ||
				index < 0 || index >= magician.Spells.Count )
				return;
			Spell spell = magician.Spells[ index ];
			if( !spell.Exists )
				return;
			if( spell is SpellOnTarget || spell is SpellConstructBuilding )
			{
				magician.ActiveSpell = spell;
				// The player chooses a building's place; no object stands for the building meanwhile.
				SpellConstructBuilding.ChoosingBuildingPlace = spell is SpellConstructBuilding ? new MapObject[ 1 ] : null;
			}
			else
				spell.Perform();
		}

		/// <summary>The left mouse button goes down in the map's game window: the camera ray through the
		/// mouse meets an object of the map. While the player chooses a building's place, the building is
		/// cast there; a unit met while a spell on a target is active is its target, and the spell is cast;
		/// else the object is selected and emphasized.</summary>
		internal void GameWindow_MouseDown( EControl sender, EMouseButtons button )
		{
			Ray ray = RendererWorld.Instance.DefaultCamera.GetCameraToViewportRay( EngineApp.Instance.MousePosition );
			RayCastResult result = PhysicsWorld.Instance.RayCast( ray, 6 );
			MapObject obj = result.Shape != null ? MapSystemWorld.GetMapObjectByBody( result.Shape.Body ) : null;
			if( button != EMouseButtons.Left || obj == null )
				return;
			MagicianUnit magician = (MagicianUnit)PlayerAvatar.AssociatedObject;
			if( SpellConstructBuilding.ChoosingBuildingPlace != null )
			{
				magician.ActiveSpell.SetTarget( result.Position );
				if( magician.ActiveSpell.Perform() )
					DropBuildingPlace( "" );
				return;
			}
			SpellOnTarget spell = magician.ActiveSpell as SpellOnTarget;
			if( spell != null && obj is Unit )
			{
				spell.SetTarget( (Unit)obj );
				spell.Perform();
				return;
			}
			EmphasizedObject = obj;
			SelectObject( obj );
		}

		/// <summary>The player no longer chooses a building's place (Escape, the right mouse button);
		/// false when he chose none.</summary>
		[Input( InputAttribute.Flag.None )]
		public bool DropBuildingPlace( string value )
		{
			if( SpellConstructBuilding.ChoosingBuildingPlace == null )
				return false;
			SpellConstructBuilding.ChoosingBuildingPlace = null;
			MagicianUnit magician = PlayerAvatar.AssociatedObject as MagicianUnit;
			if( magician != null )
				magician.ActiveSpell = null;
			return true;
		}
	}
}
