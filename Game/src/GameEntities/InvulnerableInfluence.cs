using System;
using Engine.EntitySystem;

namespace GameEntities
{
	public class InvulnerableInfluenceType : InfluenceType
	{
	}

	/// <summary>An influence under which its object takes no damage.</summary>
	public class InvulnerableInfluence : Influence
	{
		/// <summary>The influence type of that name; null when there is none.</summary>
		public static InfluenceType GetStaticType( string name )
		{
			return EntityTypes.Instance.GetByName( name ) as InfluenceType;
		}

		/// <summary>Whether the object carries an invulnerable influence.</summary>
		public static bool IsOn( Dynamic dynamic )
		{
			foreach( Entity child in dynamic.Children )
				if( child is InvulnerableInfluence && !child.IsSetDeleted )
					return true;
			return false;
		}
	}
}
