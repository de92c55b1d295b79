// Engine stand-in: Engine.Utils.StringUtils, the string checks the project calls.
using System;

namespace Engine.Utils
{
	public static class StringUtils
	{
		/// <summary>An identifier: letters, digits and '_', not starting with a digit.</summary>
		public static bool IsCorrectIdentifierName( string name )
		{
			if( string.IsNullOrEmpty( name ) || char.IsDigit( name[ 0 ] ) )
				return false;
			foreach( char c in name )
				if( !char.IsLetterOrDigit( c ) && c != '_' )
					return false;
			return true;
		}
	}
}
