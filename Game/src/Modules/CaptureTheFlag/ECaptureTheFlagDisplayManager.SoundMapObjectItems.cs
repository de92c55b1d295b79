using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Engine;
using Engine.Utils;
using Engine.MathEx;
using Engine.Renderer;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.SoundSystem;
using GameCommon;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// Represents a messages to display manager for the capture the flag module.
	/// </summary>
	public partial class ECaptureTheFlagDisplayManager : EMessageDisplay.MSender
	{	
		/// <summary>
		/// Represents a collection item for sound map object depending on the property ID.
		/// </summary>
		public class SoundMapObjectPropertyIDCollectionItem : SoundMapObjectCollectionItem
		{
			public override string ToString()
			{
				return base.ToString() + ( PropertyID != null ? TextDecoder.DecodeBase64Unicode( "IAAoAA==" ) + PropertyID.Name + TextDecoder.DecodeBase64Unicode( "KQA=" ) : "" );
			}

			[EControl.Serialize]
			public PropertyIDType PropertyID { get; set; }
		}

		/// <summary>
		/// Represents a collection item for sound map object depending on the influence to display.
		/// </summary>
		public partial class SoundMapObjectInfluenceCollectionItem : SoundMapObjectPropertyIDCollectionItem
		{
			public override string ToString()
			{
				return base.ToString() + ( Influence != null ? TextDecoder.DecodeBase64Unicode( "IAAoAA==" ) + Influence.Name + TextDecoder.DecodeBase64Unicode( "KQA=" ) : "" );
			}

			/// <summary>
			/// Gets or sets the sound pitch.
			/// </summary>
			[EControl.Serialize]
			[DefaultValue( 1.0f )]
			public float FinishedPitch
			{
				get { return finishedPitch; }
				set { finishedPitch = value; }
			}

			/// <summary>
			/// Gets or sets the sound priority.
			/// </summary>
			[EControl.Serialize]
			[DefaultValue( 0.5f )]
			public float FinishedPriority
			{
				get { return finishedPriority; }
				set { finishedPriority = value; }
			}

			/// <summary>
			/// Gets or sets the message which will occur when finished.
			/// </summary>
			[EControl.Serialize]
			public string FinishedMessage
			{
				get { return finishedMessage; }
				set { finishedMessage = value; }
			}

			/// <summary>
			/// Gets or sets the name of the sound to play when finished.
			/// </summary>
			[Editor( typeof( EditorSoundUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
			[EControl.Serialize]
			public string FinishedSound
			{
				get { return finishedSound; }
				set { finishedSound = value; }
			}

			/// <summary>
			/// Gets or sets the volume of the sound played when finished.
			/// </summary>
			[EControl.Serialize]
			[DefaultValue( 1.0f )]
			public float FinishedVolume
			{
				get { return finishedVolume; }
				set { finishedVolume = value; }
			}

			/// <summary>
			/// Gets or sets the message.
			/// </summary>
			[EControl.Serialize]
			public string Message
			{
				get { return message; }
				set { message = value; }
			}
		}

		private class UnitHolder
		{
			private Unit firstUnit;
			private Unit secondUnit;

			public Unit GetFirstUnit()
			{
				return firstUnit;
			}

			public Unit GetSecondUnit()
			{
				return secondUnit;
			}
		}

		[Initializable]
		private class ChannelGroupInitializer
		{
			static ChannelGroupInitializer()
			{
				ECaptureTheFlagDisplayManager.channelGroup = SoundWorldExtended.CreateChannelGroup( "" );
			}
		}
	}
}
