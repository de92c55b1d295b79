using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class ECaptureTheFlagDisplayManager
	{
		/// <summary>
		/// Represents a sound to play, with how it plays. Its text form (Serialize) is a text block
		/// of its serialized properties.
		/// </summary>
		public class SoundCollectionItem
		{
			[Editor( typeof( EditorSoundUITypeEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
			[EControl.Serialize]
			public string Sound { get; set; }

			[EControl.Serialize]
			[DefaultValue( 1.0f )]
			public float Volume { get; set; } = 1;

			[EControl.Serialize]
			[DefaultValue( 1.0f )]
			public float Pitch { get; set; } = 1;

			[EControl.Serialize]
			[DefaultValue( 0.5f )]
			public float Priority { get; set; } = .5f;

			/// <summary>
			/// Gets or sets the seconds before the end of the sound playing at which this one may start.
			/// </summary>
			[EControl.Serialize]
			public float Enqueue { get; set; }

			public override string ToString()
			{
				return Sound ?? "";
			}

			public string Serialize()
			{
				TextBlock block = new TextBlock();
				Save( block );
				return block.DumpToString();
			}

			internal void Save( TextBlock block )
			{
				foreach( PropertyInfo property in GetType().GetProperties() )
				{
					if( !property.IsDefined( typeof( EControl.SerializeAttribute ), true ) )
						continue;
					object value = property.GetValue( this, null );
					EntityType entityType = value as EntityType;
					block.SetAttribute( property.Name, entityType != null ? entityType.Name : Convert.ToString( value, CultureInfo.InvariantCulture ) );
				}
			}

			internal void Load( TextBlock block )
			{
				foreach( TextBlock.Attribute attribute in block.Attributes )
				{
					PropertyInfo property = GetType().GetProperty( attribute.Name );
					if( property == null )
						continue;
					if( typeof( EntityType ).IsAssignableFrom( property.PropertyType ) )
						property.SetValue( this, EntityTypes.Instance.GetByName( attribute.Value ), null );
					else
						property.SetValue( this, Convert.ChangeType( attribute.Value, property.PropertyType, CultureInfo.InvariantCulture ), null );
				}
			}
		}

		/// <summary>
		/// Represents a sound and the map object created where its event happens.
		/// </summary>
		public class SoundMapObjectCollectionItem : SoundCollectionItem
		{
			[EControl.Serialize]
			public MapObjectType MapObject { get; set; }
		}

		/// <summary>
		/// Represents a sound and map object that belong to a share (coefficient) of a life or of a time.
		/// </summary>
		public class SoundMapObjectCoefficientCollectionItem : SoundMapObjectCollectionItem
		{
			[EControl.Serialize]
			public float Coefficient { get; set; }
		}

		public partial class SoundMapObjectInfluenceCollectionItem
		{
			float finishedPitch = 1;
			float finishedPriority = .5f;
			string finishedMessage;
			string finishedSound;
			float finishedVolume = 1;
			string message;

			[EControl.Serialize]
			public InfluenceType Influence { get; set; }
		}

		/// <summary>
		/// A list of sound items; its text form (Serialize) holds one block an item.
		/// </summary>
		public class SoundCollection<T> : List<T> where T : SoundCollectionItem, new()
		{
			public string Serialize()
			{
				TextBlock block = new TextBlock();
				foreach( T item in this )
					item.Save( block.AddChild( "item" ) );
				return block.DumpToString();
			}

			public void Serialize( string text )
			{
				Clear();
				string error;
				TextBlock block = TextBlock.Parse( text, out error );
				if( block == null )
					return;
				foreach( TextBlock child in block.Children )
				{
					T item = new T();
					item.Load( child );
					Add( item );
				}
			}
		}
	}
}
