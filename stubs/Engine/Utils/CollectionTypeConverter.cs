// Engine stand-in: Engine.Utils.CollectionTypeConverter, the property grid's converter for
// collections: shown as the count of their items.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Engine.Utils
{
	public class CollectionTypeConverter : TypeConverter
	{
		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) && value is ICollection )
				return string.Format( "Count: {0}", ( (ICollection)value ).Count );
			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
