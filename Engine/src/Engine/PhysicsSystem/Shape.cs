/*
 * Base class for collision shapes that belong to a Body. The constructor appends the shape to the
 * body's shapes array, records its index there, recalculates mass and has the body re-created in
 * the world. Most setters clamp their input and then call Body._ReCreateInWorldInternal, so a
 * change takes effect when the body is rebuilt. Density and volume changes also recalculate the
 * mass. The volume is computed by the subclass and cached lazily. Whether two shapes may touch
 * depends on contact groups, on symmetric per-pair flags and on any joint the two bodies share.
 * Load and Save use text blocks and leave out values equal to their defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// Base class for shapes.
	/// </summary>
	public abstract class Shape
	{
		public enum Type
		{
			Box,
			Sphere,
			Capsule,
			Cylinder,
			Mesh,
			HeightField,

			_Custom1,
			_Custom2,
			_Custom3,
			_Custom4,
			_Custom5,
			_Custom6,
			_Custom7,
			_Custom8,
		}

		//

		Type shapeType;
		Body body;
		internal int bodyIndex;//index of the shape in the body

		internal Vec3 position;
		/// <summary>
		/// Starting at identity, with a zero position, keeps isIdentityTransform (initially true)
		/// consistent until a setter changes either value.
		/// </summary>
		internal Quat rotation = Quat.Identity;
		int contactGroup;

		/// <summary>
		/// These 0.5 defaults must stay equal to the DefaultValue attributes and to the comparisons
		/// in OnSave, because values equal to them are not saved.
		/// </summary>
		float hardness = .5f;
		float staticFriction = .5f;
		float dynamicFriction = .5f;
		float bounciness = .5f;
		float density = .5f;

		string materialName = "Default";
		float specialLiquidDensity;

		//

		float cachedVolume = -1;

		//

		string name = "";
		/// <summary>
		/// Kept in sync by UpdateIsIdentityTransform in the Position and Rotation setters, so that
		/// bounds and debug rendering can skip the local transform.
		/// </summary>
		bool isIdentityTransform = true;

		//

		internal Dictionary<Shape, ShapePairFlags> shapePairFlags;

		//

		private Shape()
		{
		}

		protected Shape( Type shapeType, Body body )
		{
			this.shapeType = shapeType;
			this.body = body;

			// The index is read before the append, so it equals the new element's position; for
			// example, a body with 2 shapes gives this shape index 2.
			bodyIndex = body.shapes.Length;

			Body.ArrayUtils.AddElement( ref body.shapes, this );

			// Mass is recalculated after the append so that this shape's volume and density are
			// included.
			body.RecalculateMass();

			//need recreate since shape adding
			body._ReCreateInWorldInternal();
		}

		/// <summary>
		/// Removes this shape from each partner's dictionary. This relies on the pair entries being
		/// symmetric, with each partner holding its own non-null dictionary that contains this
		/// shape.
		/// </summary>
		internal virtual void _Dispose()
		{
			//remove from shape pairs
			if( shapePairFlags != null )
			{
				foreach( KeyValuePair<Shape, ShapePairFlags> pair in shapePairFlags )
					pair.Key.shapePairFlags.Remove( this );
				shapePairFlags = null;
			}
		}

		/// <summary>
		/// Gets the type of the shape.
		/// </summary>
		[Category( "_General" )]
		public Type ShapeType
		{
			get { return shapeType; }
		}

		/// <summary>
		/// Gets the body.
		/// </summary>
		[Browsable( false )]
		public Body Body
		{
			get { return body; }
		}

		/// <summary>
		/// Gets index of the shape in the body.
		/// </summary>
		[Browsable( false )]
		public int BodyIndex
		{
			get { return bodyIndex; }
		}

		/// <summary>
		/// Gets or sets the name of the shape.
		/// </summary>
		[Category( "_General" )]
		public string Name
		{
			get { return name; }
			set
			{
				// null is treated as empty, and empty is accepted. A non-empty name that fails the
				// identifier check is rejected with a warning, and the old name is kept.
				if( value == null )
					value = "";

				if( !string.IsNullOrEmpty( value ) && !StringUtils.IsCorrectIdentifierName( value ) )
				{
					Engine.Log.Warning( "Invalid name." );
					return;
				}

				name = value;
			}
		}

		/// <summary>
		/// Gets or sets a local position of the shape relative from body.
		/// </summary>
		[DefaultValue( typeof( Vec3 ), "0 0 0" )]
		[Category( "Transform" )]
		public Vec3 Position
		{
			get { return position; }
			set
			{
				position = value;

				// The identity flag is updated before the body is re-created, so the rebuild sees
				// the current value.
				UpdateIsIdentityTransform();

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets a local rotation of the shape relative from body.
		/// </summary>
		[DefaultValue( typeof( Quat ), "0 0 0" )]
		[Category( "Transform" )]
		public Quat Rotation
		{
			get { return rotation; }
			set
			{
				rotation = value;

				UpdateIsIdentityTransform();

				Body._ReCreateInWorldInternal();
			}
		}

		[Browsable( false )]
		public bool IsIdentityTransform
		{
			get { return isIdentityTransform; }
		}

		/// <summary>
		/// Gets the transformation of the shape.
		/// </summary>
		/// <returns></returns>
		public Mat4 GetTransform()
		{
			// Builds the shape's local matrix relative to the body, from the rotation and then the
			// position.
			Mat3 m3;
			rotation.ToMat3( out m3 );
			return new Mat4( m3, position );
		}

		/// <summary>
		/// Gets or sets the material name of the shape.
		/// </summary>
		[RefreshProperties( RefreshProperties.Repaint )]
		[DefaultValue( "Default" )]
		[Editor( typeof( PhysicsWorld.MaterialNameEditor ), typeof( UITypeEditor ) )]
		[Category( "Material" )]
		public string MaterialName
		{
			get { return materialName; }
			set
			{
				// The value "__NoChanges" is ignored completely: neither the name nor any material
				// values change.
				if( value == "__NoChanges" )
					return;

				materialName = value;

				// A known material overwrites the five physical values with its defaults, and each
				// setter triggers its own re-create. An unknown name changes only the stored name.
				PhysicsWorld.MaterialData material = PhysicsWorld.Instance.GetMaterialDataByName( materialName );
				if( material != null )
				{
					Hardness = material.DefaultHardness;
					StaticFriction = material.DefaultStaticFriction;
					DynamicFriction = material.DefaultDynamicFriction;
					Bounciness = material.DefaultBounciness;
					Density = material.DefaultDensity;
				}
			}
		}

		/// <summary>
		/// Gets or sets the hardness attribute.
		/// </summary>
		/// <remarks>
		/// For impact computation.
		/// </remarks>
		[DefaultValue( .5f )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 1 )]
		[Category( "Material" )]
		public float Hardness
		{
			get { return hardness; }
			set
			{
				// Clamped to [0, 1]; for example, 1.4 becomes 1. The same rule holds for the
				// friction and bounciness setters below.
				MathFunctions.Clamp( ref value, 0, 1 );
				hardness = value;

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets the static friction attribute of the shape.
		/// </summary>
		/// <remarks>
		/// Resistance of lying objects to sliding across another object with which it is in contact.
		/// </remarks>
		[DefaultValue( .5f )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 1 )]
		[Category( "Material" )]
		public float StaticFriction
		{
			get { return staticFriction; }
			set
			{
				MathFunctions.Clamp( ref value, 0, 1 );
				staticFriction = value;

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets the dynamic friction attribute of the shape.
		/// </summary>
		/// <remarks>
		/// The frictional force acting on a body that has already broken free and is sliding across another object.
		/// </remarks>
		[DefaultValue( .5f )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 1 )]
		[Category( "Material" )]
		public float DynamicFriction
		{
			get { return dynamicFriction; }
			set
			{
				MathFunctions.Clamp( ref value, 0, 1 );
				dynamicFriction = value;

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets the bounciness attribute of the shape.
		/// </summary>
		/// <remarks>
		/// Controls a returned velocity after a collision.
		/// </remarks>
		[DefaultValue( .5f )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 1 )]
		[Category( "Material" )]
		public float Bounciness
		{
			get { return bounciness; }
			set
			{
				MathFunctions.Clamp( ref value, 0, 1 );
				bounciness = value;

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets the density attribute of the shape.
		/// </summary>
		/// <remarks>
		/// Density and volume of the shapes define the mass of the body.
		/// </remarks>
		[DefaultValue( .5f )]
		[RefreshProperties( RefreshProperties.Repaint )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 10 )]
		[Category( "Material" )]
		public float Density
		{
			get { return density; }
			set
			{
				// Only a lower floor of 0.0001 applies, so 0 becomes 0.0001 and there is no upper
				// clamp. Mass is recalculated before the body is re-created.
				if( value < .0001f )
					value = .0001f;
				density = value;

				Body.RecalculateMass();

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Gets or sets the liquid density of the shape.
		/// </summary>
		/// <remarks>
		/// Used for liquid simulation.
		/// </remarks>
		[DefaultValue( 0.0f )]
		[Editor( typeof( SingleValueEditor ), typeof( UITypeEditor ) )]
		[EditorLimitsRange( 0, 10 )]
		[Category( "Special" )]
		public float SpecialLiquidDensity
		{
			get { return specialLiquidDensity; }
			set
			{
				// Negative values become 0. Unlike the other material values, this one does not
				// re-create the body.
				if( value < 0 )
					value = 0;
				specialLiquidDensity = value;
			}
		}

		[Browsable( false )]
		public int ContactGroup
		{
			get { return contactGroup; }
			set
			{
				contactGroup = value;
				// A contact-group change is reported to the body instead of re-creating it.
				Body.OnShapeSetContactGroup( this );
			}
		}

		public Bounds GetGlobalBounds()
		{
			Bounds bounds;
			GetGlobalBounds( out bounds );
			return bounds;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[DefaultValue( true )]
		[Category( "_General" )]
		public bool Contact
		{
			// True unless the group is NoContactGroup. Setting true assigns the default dynamic
			// group, which replaces any custom group set before.
			get { return contactGroup != PhysicsWorld.Instance.NoContactGroup; }
			set
			{
				if( value )
					contactGroup = PhysicsWorld.Instance.DefaultDynamicContactGroup;
				else
					contactGroup = PhysicsWorld.Instance.NoContactGroup;

				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Returns the first joint that appears in both bodies' joint lists, or null if either list
		/// is null or no joint is shared.
		/// </summary>
		static Joint GetSharedJoint( Body body1, Body body2 )
		{
			if( body1.Joints != null && body2.Joints != null )
			{
				for( int n = 0; n < body1.Joints.Count; n++ )
				{
					for( int n2 = 0; n2 < body2.Joints.Count; n2++ )
					{
						if( body1.Joints[ n ] == body2.Joints[ n2 ] )
							return body1.Joints[ n ];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Three checks run in order: the contact groups must be contactable, the pair must not
		/// have DisableContacts, and the bodies must not share a fixed joint or a joint with
		/// contacts disabled. Pair flags are looked at only when both shapes have dictionaries and
		/// this one has an entry for the other.
		/// </summary>
		public bool IsContactableWithShape( Shape shape )
		{
			if( !PhysicsWorld.Instance.IsContactGroupsContactable( ContactGroup, shape.contactGroup ) )
				return false;

			ShapePairFlags flags;
			if( _GetShapePairFlags() != null && shape._GetShapePairFlags() != null && _GetShapePairFlags().TryGetValue( shape, out flags ) )
			{
				if( ( flags & ShapePairFlags.DisableContacts ) != 0 )
					return false;
			}

			//check disableCollision for joints.
			Joint shareJoint = GetSharedJoint( Body, shape.Body );
			if( shareJoint != null )
			{
				//no contacts for fixed joints
				if( shareJoint.JointType == Joint.Type.Fixed || !shareJoint.ContactsEnabled )
					return false;
			}

			return true;
		}

		/// <summary>
		/// MaterialName is set before the individual values because its setter overwrites them with
		/// the material defaults; setting them afterwards restores the source's own values.
		/// </summary>
		protected internal virtual void OnCopyDataFrom( Shape source )
		{
			Name = source.name;

			Position = source.position;
			Rotation = source.rotation;
			ContactGroup = source.contactGroup;

			MaterialName = source.materialName;
			Hardness = source.hardness;
			StaticFriction = source.staticFriction;
			DynamicFriction = source.dynamicFriction;
			Bounciness = source.bounciness;
			Density = source.density;
			SpecialLiquidDensity = source.specialLiquidDensity;
		}

		/// <summary>
		/// A missing hardness, friction, bounciness or density resets the value to 0.5, even after
		/// materialName has applied a material's defaults. The legacy "friction" attribute sets
		/// both frictions. The nested "material" block is applied last, so its values win.
		/// </summary>
		protected internal virtual bool OnLoad( TextBlock block, string modelFileName )
		{
			//name
			if( block.IsAttributeExist( "name" ) )
				Name = block.GetAttribute( "name" );

			//position
			if( block.IsAttributeExist( "position" ) )
				Position = Vec3.Parse( block.GetAttribute( "position" ) );

			//rotation
			if( block.IsAttributeExist( "rotation" ) )
				Rotation = Quat.Parse( block.GetAttribute( "rotation" ) );

			//contactGroup
			{
				string contactGroupName = block.GetAttribute( "contactGroup" );
				if( !string.IsNullOrEmpty( contactGroupName ) )
				{
					int contactGroup = PhysicsWorld.Instance.GetContactGroupByName( contactGroupName );
					// An unknown contact group name logs an error and makes the whole load fail;
					// an empty or missing name leaves the group unchanged.
					if( contactGroup == -1 )
					{
						Engine.Log.Error( "Invalid contact group name \"{0}\" \"{1}\"", contactGroupName, modelFileName );
						return false;
					}
					ContactGroup = contactGroup;
				}
			}

			//materialName
			if( block.IsAttributeExist( "materialName" ) )
				MaterialName = block.GetAttribute( "materialName" );
			//hardness
			if( block.IsAttributeExist( "hardness" ) )
				Hardness = float.Parse( block.GetAttribute( "hardness" ) );
			else
				Hardness = .5f;
			//staticFriction
			if( block.IsAttributeExist( "staticFriction" ) )
				StaticFriction = float.Parse( block.GetAttribute( "staticFriction" ) );
			else
				StaticFriction = .5f;
			//dynamicFriction
			if( block.IsAttributeExist( "dynamicFriction" ) )
				DynamicFriction = float.Parse( block.GetAttribute( "dynamicFriction" ) );
			else
				DynamicFriction = .5f;
			//old friction
			if( block.IsAttributeExist( "friction" ) )
			{
				StaticFriction = float.Parse( block.GetAttribute( "friction" ) );
				DynamicFriction = float.Parse( block.GetAttribute( "friction" ) );
			}
			//bounciness
			if( block.IsAttributeExist( "bounciness" ) )
				Bounciness = float.Parse( block.GetAttribute( "bounciness" ) );
			else
				Bounciness = .5f;
			//density
			if( block.IsAttributeExist( "density" ) )
				Density = float.Parse( block.GetAttribute( "density" ) );
			else
				Density = .5f;

			//specialLiquidDensity
			if( block.IsAttributeExist( "specialLiquidDensity" ) )
				SpecialLiquidDensity = float.Parse( block.GetAttribute( "specialLiquidDensity" ) );

			//material
			{
				TextBlock materialBlock = block.FindChild( "material" );
				if( materialBlock != null )
				{
					//name
					if( materialBlock.IsAttributeExist( "name" ) )
						MaterialName = materialBlock.GetAttribute( "name" );
					//hardness
					if( materialBlock.IsAttributeExist( "hardness" ) )
						Hardness = float.Parse( materialBlock.GetAttribute( "hardness" ) );
					//friction
					if( materialBlock.IsAttributeExist( "friction" ) )
					{
						StaticFriction = float.Parse( materialBlock.GetAttribute( "friction" ) );
						DynamicFriction = float.Parse( materialBlock.GetAttribute( "friction" ) );
					}
					//bounciness
					if( materialBlock.IsAttributeExist( "bounciness" ) )
						Bounciness = float.Parse( materialBlock.GetAttribute( "bounciness" ) );
					//density
					if( materialBlock.IsAttributeExist( "density" ) )
						Density = float.Parse( materialBlock.GetAttribute( "density" ) );
				}
			}

			return true;
		}

		/// <summary>
		/// Writes only values that differ from their defaults. The contact group is written only
		/// when contacts are off, as the name of NoContactGroup, so other non-default groups are
		/// not saved.
		/// </summary>
		protected internal virtual void OnSave( TextBlock block )
		{
			if( !string.IsNullOrEmpty( Name ) )
				block.SetAttribute( "name", Name );

			if( Position != Vec3.Zero )
				block.SetAttribute( "position", Position.ToString() );

			if( Rotation != Quat.Identity )
				block.SetAttribute( "rotation", Rotation.ToString() );

			//contact group
			{
				if( !Contact )
				{
					int contactGroup = PhysicsWorld.Instance.NoContactGroup;
					block.SetAttribute( "contactGroup", PhysicsWorld.Instance.GetContactGroupName( contactGroup ) );
				}
			}

			if( MaterialName != "Default" )
				block.SetAttribute( "materialName", MaterialName );

			if( Hardness != .5f )
				block.SetAttribute( "hardness", Hardness.ToString() );

			if( StaticFriction != .5f )
				block.SetAttribute( "staticFriction", StaticFriction.ToString() );
			if( DynamicFriction != .5f )
				block.SetAttribute( "dynamicFriction", DynamicFriction.ToString() );

			if( Bounciness != .5f )
				block.SetAttribute( "bounciness", Bounciness.ToString() );

			if( Density != .5f )
				block.SetAttribute( "density", Density.ToString() );

			if( SpecialLiquidDensity != 0 )
				block.SetAttribute( "specialLiquidDensity", SpecialLiquidDensity.ToString() );
		}

		[Browsable( false )]
		public float Volume
		{
			get
			{
				// A negative cache value means the volume is stale; it is computed on the next
				// read and then reused.
				if( cachedVolume < 0 )
					cachedVolume = OnCalculateVolume();

				return cachedVolume;
			}
		}

		/// <summary>
		/// Subclasses call this when their dimensions change; it marks the volume stale and
		/// recalculates the body's mass.
		/// </summary>
		protected internal void NeedUpdateCachedVolume()
		{
			cachedVolume = -1;
			Body.RecalculateMass();
		}

		void UpdateIsIdentityTransform()
		{
			isIdentityTransform = position == Vec3.Zero && rotation == Quat.Identity;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public Dictionary<Shape, ShapePairFlags> _GetShapePairFlags()
		{
			return shapePairFlags;
		}

		/// <summary>
		/// The point hooks take positions in the shape's local space.
		/// </summary>
		protected internal abstract void OnDebugRender( DebugGeometry debugGeometry, ref Mat4 bodyTransform, bool simpleGeometry );
		protected internal abstract bool OnIsContainsPoint( ref Vec3 localPosition );
		protected internal abstract float OnGetPointDistance( ref Vec3 localPosition );
		public abstract void GetGlobalBounds( out Bounds bounds );

		protected internal abstract float OnCalculateVolume();
	}
}
