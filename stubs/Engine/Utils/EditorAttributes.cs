// Engine stand-in: the property-grid editor and limits that Engine.Utils attaches to properties
// (attributes only: the stand-in has no property grid of its own).
using System;
using System.Drawing.Design;

namespace Engine.Utils
{
	public class SingleValueEditor : UITypeEditor
	{
	}

	[AttributeUsage( AttributeTargets.Property )]
	public class EditorLimitsRangeAttribute : Attribute
	{
		float min;
		float max;

		public EditorLimitsRangeAttribute( float min, float max )
		{
			this.min = min;
			this.max = max;
		}
	}
}
