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
		public EditorLimitsRangeAttribute( float min, float max )
		{
		}
	}
}
