using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;

namespace Engine
{
	/// <summary>
	/// Abstract type holding grid path-finding settings; each FieldSerialize field is saved with
	/// the map under the quoted name.
	/// </summary>
	public abstract class GridPathFindSystemType : MapGeneralObjectType
	{
		const float fieldSizeDefault = 1;
		const bool smoothDefault = true;
		const int maxFieldsDistanceDefault = 1000;
		const float maxMotionHeightDefault = 3.5f;
		const float maxMotionSlopeDefault = 30;

		/// <summary>
		/// The DefaultValue attributes must match the initializers, or the designer and serializer
		/// treat a default value as changed.
		/// </summary>
		[System.ComponentModel.DefaultValue(1.0f)]
		[FieldSerialize( "fieldSize" )]
		float fieldSize = 1;

		/// <summary>
		/// Not serialized or shown in the property grid, so it starts at zero on every load until
		/// something assigns it.
		/// </summary>
		float fieldSizeCached;

		[System.ComponentModel.DefaultValue( true )]
		[FieldSerialize( "smooth" )]
		bool smooth = 1 != 0;

		[System.ComponentModel.DefaultValue( 1000 )]
		[FieldSerialize( "maxFieldsDistance" )]
		int maxFieldsDistance = 1000;

		[System.ComponentModel.DefaultValue( 3.5f )]
		[FieldSerialize( "maxMotionHeight" )]
		float maxMotionHeight = 3.5f;

		[System.ComponentModel.DefaultValue( typeof( Degree ), "30.0f" )]
		[FieldSerialize( "maxMotionSlope" )]
		Degree maxMotionSlope = new Degree( 30 );

		[System.ComponentModel.DefaultValue( 1.0f )]
		public float FieldSize
		{
			get { return fieldSize; }
			set { fieldSize = value; }
		}

		[System.ComponentModel.Browsable( false )]
		internal float FieldSizeCached
		{
			get { return fieldSizeCached; }
			set { fieldSizeCached = value; }
		}

		[System.ComponentModel.DefaultValue( true )]
		public bool Smooth
		{
			get { return smooth; }
			set { smooth = value; }
		}

		[System.ComponentModel.DefaultValue( 1000 )]
		public int MaxFieldsDistance
		{
			get { return maxFieldsDistance; }
			set { maxFieldsDistance = value; }
		}

		[System.ComponentModel.DefaultValue( 3.5f )]
		public float MaxMotionHeight
		{
			get { return maxMotionHeight; }
			set { maxMotionHeight = value; }
		}

		[System.ComponentModel.DefaultValue( 30.0f )]
		public Degree MaxMotionSlope
		{
			get { return maxMotionSlope; }
			set { maxMotionSlope = value; }
		}
	}
}
