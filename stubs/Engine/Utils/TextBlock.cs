// Engine stand-in: Engine.Utils.TextBlock, the engine's text block format
// ("name data { key = value child { } }"), parsed and written for real.
using System;
using System.Collections.Generic;
using System.Text;

namespace Engine.Utils
{
	public class TextBlock
	{
		public struct Attribute
		{
			public string Name;
			public string Value;
		}

		string name;
		string data;
		List<TextBlock> children = new List<TextBlock>();
		List<Attribute> attributes = new List<Attribute>();

		public TextBlock()
		{
			name = "";
			data = "";
		}

		public string Name { get { return name; } set { name = value ?? ""; } }
		public string Data { get { return data; } set { data = value ?? ""; } }
		public IList<TextBlock> Children { get { return children.AsReadOnly(); } }
		public IList<Attribute> Attributes { get { return attributes.AsReadOnly(); } }

		public TextBlock FindChild( string name )
		{
			foreach( TextBlock child in children )
				if( child.name == name )
					return child;
			return null;
		}

		public TextBlock AddChild( string name )
		{
			return AddChild( name, "" );
		}

		public TextBlock AddChild( string name, string data )
		{
			TextBlock child = new TextBlock();
			child.Name = name;
			child.Data = data;
			children.Add( child );
			return child;
		}

		public bool IsAttributeExist( string name )
		{
			return attributes.FindIndex( a => a.Name == name ) != -1;
		}

		public string GetAttribute( string name )
		{
			return GetAttribute( name, "" );
		}

		public string GetAttribute( string name, string defaultValue )
		{
			int index = attributes.FindIndex( a => a.Name == name );
			return index != -1 ? attributes[ index ].Value : defaultValue;
		}

		public void SetAttribute( string name, string value )
		{
			Attribute attribute = new Attribute { Name = name, Value = value ?? "" };
			int index = attributes.FindIndex( a => a.Name == name );
			if( index != -1 )
				attributes[ index ] = attribute;
			else
				attributes.Add( attribute );
		}

		public static TextBlock Parse( string text, out string error )
		{
			TextBlock root = new TextBlock();
			Parser parser = new Parser( text ?? "" );
			error = parser.ParseContents( root, true );
			return error == null ? root : null;
		}

		public string DumpToString()
		{
			StringBuilder builder = new StringBuilder();
			DumpContents( builder, 0 );
			return builder.ToString();
		}

		void DumpContents( StringBuilder builder, int indent )
		{
			string tabs = new string( '\t', indent );
			foreach( Attribute attribute in attributes )
				builder.Append( tabs ).Append( Quote( attribute.Name ) ).Append( " = " ).Append( Quote( attribute.Value ) ).Append( "\r\n" );
			foreach( TextBlock child in children )
			{
				builder.Append( tabs ).Append( Quote( child.name ) );
				if( child.data != "" )
					builder.Append( ' ' ).Append( Quote( child.data ) );
				builder.Append( "\r\n" ).Append( tabs ).Append( "{\r\n" );
				child.DumpContents( builder, indent + 1 );
				builder.Append( tabs ).Append( "}\r\n" );
			}
		}

		static string Quote( string text )
		{
			bool plain = text.Length != 0 && text.Trim() == text && text.IndexOfAny( "\"{}=\r\n\t/".ToCharArray() ) == -1;
			if( plain )
				return text;
			StringBuilder builder = new StringBuilder( "\"" );
			foreach( char c in text )
			{
				switch( c )
				{
				case '"': builder.Append( "\\\"" ); break;
				case '\\': builder.Append( "\\\\" ); break;
				case '\n': builder.Append( "\\n" ); break;
				case '\r': builder.Append( "\\r" ); break;
				case '\t': builder.Append( "\\t" ); break;
				default: builder.Append( c ); break;
				}
			}
			return builder.Append( '"' ).ToString();
		}

		public override string ToString()
		{
			return data != "" ? name + " " + data : name;
		}

		class Parser
		{
			string text;
			int pos;

			public Parser( string text )
			{
				this.text = text;
			}

			bool End { get { return pos >= text.Length; } }

			void SkipSpaces( bool lines )
			{
				while( !End )
				{
					char c = text[ pos ];
					if( c == '/' && pos + 1 < text.Length && text[ pos + 1 ] == '/' )
					{
						while( !End && text[ pos ] != '\n' )
							pos++;
					}
					else if( c == ' ' || c == '\t' || ( lines && ( c == '\r' || c == '\n' ) ) )
						pos++;
					else
						break;
				}
			}

			string ReadQuoted()
			{
				StringBuilder builder = new StringBuilder();
				pos++;
				while( !End && text[ pos ] != '"' )
				{
					char c = text[ pos++ ];
					if( c == '\\' && !End )
					{
						c = text[ pos++ ];
						c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
					}
					builder.Append( c );
				}
				if( End )
					return null;
				pos++;
				return builder.ToString();
			}

			string ReadWord()
			{
				if( !End && text[ pos ] == '"' )
					return ReadQuoted();
				int start = pos;
				while( !End && " \t\r\n={}".IndexOf( text[ pos ] ) == -1 )
					pos++;
				return text.Substring( start, pos - start );
			}

			string ReadToLineEnd( string stops )
			{
				if( !End && text[ pos ] == '"' )
					return ReadQuoted();
				int start = pos;
				while( !End && ( "\r\n" + stops ).IndexOf( text[ pos ] ) == -1 )
					pos++;
				return text.Substring( start, pos - start ).Trim();
			}

			public string ParseContents( TextBlock block, bool root )
			{
				while( true )
				{
					SkipSpaces( true );
					if( End )
						return root ? null : "\"}\" expected at the end of block \"" + block.name + "\"";
					if( text[ pos ] == '}' )
					{
						if( root )
							return "Unexpected \"}\" at position " + pos;
						pos++;
						return null;
					}
					int start = pos;
					string name = ReadWord();
					if( name == null )
						return "Unterminated string at position " + start;
					if( pos == start )
						return "Name expected at position " + pos;
					SkipSpaces( false );
					if( !End && text[ pos ] == '=' )
					{
						pos++;
						SkipSpaces( false );
						string value = ReadToLineEnd( "}" );
						if( value == null )
							return "Unterminated string in attribute \"" + name + "\"";
						block.SetAttribute( name, value );
					}
					else
					{
						string data = ReadToLineEnd( "{}" );
						if( data == null )
							return "Unterminated string in block \"" + name + "\"";
						SkipSpaces( true );
						if( End || text[ pos ] != '{' )
							return "\"{\" expected after block \"" + name + "\"";
						pos++;
						string error = ParseContents( block.AddChild( name, data ), false );
						if( error != null )
							return error;
					}
				}
			}
		}
	}
}
