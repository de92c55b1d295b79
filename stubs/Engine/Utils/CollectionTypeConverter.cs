// Engine stand-in: Engine.Utils.CollectionTypeConverter, the property grid's converter for
// collections (an attribute target only: the stand-in has no property grid of its own).
using System.ComponentModel;

namespace Engine.Utils
{
	public class CollectionTypeConverter : TypeConverter
	{
	}
}
