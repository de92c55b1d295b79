/*
 * Places a team's flag stand on the map: once created outside the map and resource editors, the
 * stand spawns a flag of the type named by its FlagStandType at its own position. Each stand
 * tracks whether its flag is present, and toggling that state keeps a counter shared by all stands
 * in step.
 */
using System;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.PhysicsSystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// The flag stand object.
	/// </summary>
	public class FlagStand : MapObjectExtended, IFactioned
	{
		[Entity.TypeField]
		FlagStandType type = null;
		public FlagStandType Type
		{
			get { return type; }
		}

		[Entity.FieldSerialize( "faction" )]
		FactionType faction;
		[LogicSystemBrowsable( true )]
		public FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		[Entity.FieldSerialize( "flagsPresentCounter" )]
		static int flagsPresentCounter;
		[LogicSystemBrowsable( false )]
		[System.ComponentModel.Browsable( false )]
		public static int FlagsPresentCounter
		{
			get { return flagsPresentCounter; }
		}

		[Entity.FieldSerialize( "isFlagPresent" )]
		bool isFlagPresent;
		[LogicSystemBrowsable( false )]
		[System.ComponentModel.Browsable( false )]
		public bool IsFlagPresent
		{
			get { return isFlagPresent; }
			set
			{
				// Only a real change touches the shared counter, so setting the same value twice
				// does not count it twice; for example, false to true adds 1 and true to false
				// subtracts 1.
				if( isFlagPresent != value )
				{
					isFlagPresent = value;
					flagsPresentCounter += ( value ) ? 1 : -1;
				}
			}
		}

		[Entity.FieldSerialize( "Caps" )]
		[LogicSystemBrowsable( false )]
		[System.ComponentModel.Browsable( false )]
		public int Caps;

		///////////////////////////////////////////////

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			if( EngineApp.Instance.IsMapEditor || EngineApp.Instance.IsResourceEditor )
				return;
			if( type.Flag != null )
			{
				var flag = (MapObject)Entities.Instance.Create( type.Flag, Map.Instance );
				flag.Position = Position;
				flag.PostCreate();
			}
		}
	}
}
