/*
 * Holds the settings for a grid-based path finding map object type: field size, smoothing, maximum
 * distance in fields, maximum motion height and maximum motion slope. Each setting is a private
 * field saved under its own name through FieldSerialize and exposed through a plain property, with
 * a DefaultValue attribute giving the same default the field starts with.
 */
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;

namespace Engine
{
	public abstract class GridPathFindSystemType : MapGeneralObjectType
	{
		/// <summary>
		/// Defaults are constants so one value feeds both the field initializer and the matching
		/// DefaultValue attributes.
		/// </summary>
		const float fieldSizeDefault = 1;
		const bool smoothDefault = true;
		const int maxFieldsDistanceDefault = 1000;
		const float maxMotionHeightDefault = 3.5f;
		const float maxMotionSlopeDefault = 30;

		[System.ComponentModel.DefaultValue(fieldSizeDefault)]
		[FieldSerialize( "fieldSize" )]
		float fieldSize = fieldSizeDefault;

		/// <summary>
		/// This has no FieldSerialize attribute, so unlike fieldSize it is not saved with the type;
		/// its property is internal and hidden from browsing.
		/// </summary>
		float fieldSizeCached;

		[System.ComponentModel.DefaultValue( smoothDefault )]
		[FieldSerialize( "smooth" )]
		bool smooth = smoothDefault;

		[System.ComponentModel.DefaultValue( maxFieldsDistanceDefault )]
		[FieldSerialize( "maxFieldsDistance" )]
		int maxFieldsDistance = maxFieldsDistanceDefault;

		[System.ComponentModel.DefaultValue( maxMotionHeightDefault )]
		[FieldSerialize( "maxMotionHeight" )]
		float maxMotionHeight = maxMotionHeightDefault;

		/// <summary>
		/// A Degree cannot be an attribute constant, so the default is given as the type plus a
		/// string for conversion.
		/// </summary>
		[System.ComponentModel.DefaultValue( typeof( Degree ), "30.0f" )]
		[FieldSerialize( "maxMotionSlope" )]
		Degree maxMotionSlope = new Degree( maxMotionSlopeDefault );

		[System.ComponentModel.DefaultValue( fieldSizeDefault )]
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

		[System.ComponentModel.DefaultValue( smoothDefault )]
		public bool Smooth
		{
			get { return smooth; }
			set { smooth = value; }
		}

		[System.ComponentModel.DefaultValue( maxFieldsDistanceDefault )]
		public int MaxFieldsDistance
		{
			get { return maxFieldsDistance; }
			set { maxFieldsDistance = value; }
		}

		[System.ComponentModel.DefaultValue( maxMotionHeightDefault )]
		public float MaxMotionHeight
		{
			get { return maxMotionHeight; }
			set { maxMotionHeight = value; }
		}

		[System.ComponentModel.DefaultValue( maxMotionSlopeDefault )]
		public Degree MaxMotionSlope
		{
			get { return maxMotionSlope; }
			set { maxMotionSlope = value; }
		}
	}
}
