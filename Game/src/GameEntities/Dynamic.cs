using System;
using Engine.EntitySystem;
using Engine.MapSystem;

namespace GameEntities
{
	public class DynamicType : MapObjectExtendedType
	{
		/// <summary>The life an object starts with; 0: it cannot be damaged.</summary>
		[FieldSerialize( "lifeMax" )]
		float lifeMax;

		public float LifeMax
		{
			get { return lifeMax; }
		}
	}

	/// <summary>
	/// A map object that lives: it has life (from its type's LifeMax), takes damage, dies at zero
	/// life, and counts the time it has lived.
	/// </summary>
	public class Dynamic : MapObjectExtended
	{
		[TypeField]
		DynamicType type = null;

		float life;
		float lifeTime;
		bool died;

		public new DynamicType Type { get { return type; } }

		public float Life
		{
			get { return life; }
			set { life = Math.Max( 0, Math.Min( value, type.LifeMax ) ); }
		}

		/// <summary>The seconds the object has lived on the map.</summary>
		public float LifeTime
		{
			get { return lifeTime; }
		}

		public bool IsDied
		{
			get { return died; }
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			life = type.LifeMax;
		}

		protected override void OnTick()
		{
			base.OnTick();
			lifeTime += TickDelta;
		}

		/// <summary>Takes life away (none under an invulnerable influence); a damageable object whose
		/// life ends dies, credited to the prejudicial.</summary>
		public void DoDamage( MapObject prejudicial, float damage )
		{
			if( died || type.LifeMax == 0 || damage <= 0 || InvulnerableInfluence.IsOn( this ) )
				return;
			Life = life - damage;
			if( life <= 0 )
				Die( prejudicial );
		}

		public void Die( MapObject prejudicial )
		{
			if( died )
				return;
			died = true;
			life = 0;
			SetShouldDelete();
		}
	}
}
