// Engine stand-in: Engine.Renderer materials as data (nothing is drawn). A material holds its
// techniques, a technique its passes, and a pass its render states, texture units and GPU programs.
using System;
using System.Collections.Generic;
using Engine.MathEx;

namespace Engine.Renderer
{
	public enum CullingMode
	{
		None,
		Clockwise,
	}

	public enum FogMode
	{
		None,
	}

	public enum SceneBlendFactor
	{
		One,
		Zero,
		SourceAlpha,
		OneMinusSourceAlpha,
	}

	public enum CompareFunction
	{
		AlwaysPass,
		GreaterEqual,
	}

	public enum TextureAddressingMode
	{
		Wrap,
		Clamp,
	}

	public enum LayerBlendOperation
	{
		Modulate,
		Add,
		AlphaBlend,
	}

	public class Material
	{
		string name;
		internal List<Technique> techniques = new List<Technique>();

		public Material( string name )
		{
			this.name = name;
			MaterialManager.Instance.materials.Add( this );
		}

		public string Name { get { return name; } }

		public bool ReceiveShadows { get; set; }

		public Material ShadowTextureCasterMaterial { get; set; }

		public IList<Technique> Techniques { get { return techniques.AsReadOnly(); } }

		public Technique CreateTechnique()
		{
			Technique technique = new Technique();
			techniques.Add( technique );
			return technique;
		}

		public void RemoveAllTechniques()
		{
			techniques.Clear();
		}

		public void Dispose()
		{
			RemoveAllTechniques();
			MaterialManager.Instance.materials.Remove( this );
		}
	}

	public class Technique
	{
		List<Pass> passes = new List<Pass>();

		public IList<Pass> Passes { get { return passes.AsReadOnly(); } }

		public Pass CreatePass()
		{
			Pass pass = new Pass();
			passes.Add( pass );
			return pass;
		}
	}

	public class Pass
	{
		/// <summary>Raised when the pass renders an object lit by the light at this position.</summary>
		public delegate void RenderObjectPassDelegate( Pass pass, Vec4 lightPosition, ColorValue lightColor );

		string vertexProgramName = "";
		string fragmentProgramName = "";
		GpuProgramParameters vertexProgramParameters;
		GpuProgramParameters fragmentProgramParameters;
		List<TextureUnitState> textureUnitStates = new List<TextureUnitState>();
		FogMode fogOverrideMode;
		bool fogOverride;

		public Pass()
		{
			Ambient = new ColorValue( 1, 1, 1 );
			Diffuse = new ColorValue( 1, 1, 1 );
			Specular = new ColorValue( 0, 0, 0 );
			SelfIllumination = new ColorValue( 0, 0, 0 );
			Lighting = true;
			DepthWrite = true;
			DepthCheck = true;
			CullingMode = CullingMode.Clockwise;
			SourceBlendFactor = SceneBlendFactor.One;
			DestBlendFactor = SceneBlendFactor.Zero;
		}

		/// <summary>
		/// The stub never raises this event, since nothing is drawn here, unlike the engine, which
		/// raises it while rendering an object lit by a light.
		/// </summary>
		public event RenderObjectPassDelegate RenderObjectPass;

		public bool NormalizeNormals { get; set; }
		public ColorValue Ambient { get; set; }
		public ColorValue Diffuse { get; set; }
		public ColorValue Specular { get; set; }
		public ColorValue SelfIllumination { get; set; }
		public float Shininess { get; set; }
		public CompareFunction AlphaRejectFunction { get; set; }
		public byte AlphaRejectValue { get; set; }
		public bool Lighting { get; set; }
		public CullingMode CullingMode { get; set; }
		public bool DepthWrite { get; set; }
		public bool DepthCheck { get; set; }
		public SceneBlendFactor SourceBlendFactor { get; set; }
		public SceneBlendFactor DestBlendFactor { get; set; }

		/// <summary>Naming a vertex program of the program manager gives the pass its parameters.</summary>
		public string VertexProgramName
		{
			get { return vertexProgramName; }
			set
			{
				vertexProgramName = value ?? "";
				vertexProgramParameters = GpuProgramManager.Instance.GetByName( vertexProgramName ) != null ? new GpuProgramParameters() : null;
			}
		}

		public string FragmentProgramName
		{
			get { return fragmentProgramName; }
			set
			{
				fragmentProgramName = value ?? "";
				fragmentProgramParameters = GpuProgramManager.Instance.GetByName( fragmentProgramName ) != null ? new GpuProgramParameters() : null;
			}
		}

		public GpuProgramParameters VertexProgramParameters { get { return vertexProgramParameters; } }

		public GpuProgramParameters FragmentProgramParameters { get { return fragmentProgramParameters; } }

		/// <summary>The pass's own fog instead of the scene's (FogMode.None: no fog).</summary>
		public void SetFogOverride( FogMode mode, ColorValue color, float density, float start, float end )
		{
			// Only the mode and the override flag are kept, and the color, density, start and end
			// arguments are ignored, unlike the engine, which applies them to the pass's fog.
			fogOverride = true;
			fogOverrideMode = mode;
		}

		public TextureUnitState CreateTextureUnitState( string textureName, int textureCoordSet )
		{
			TextureUnitState state = new TextureUnitState( textureName, textureCoordSet );
			textureUnitStates.Add( state );
			return state;
		}
	}

	public class TextureUnitState
	{
		string textureName;
		int textureCoordSet;
		Vec2 scrollAnimation;
		float rotateAnimation;
		LayerBlendOperation colorOperation = LayerBlendOperation.Modulate;

		internal TextureUnitState( string textureName, int textureCoordSet )
		{
			this.textureName = textureName;
			this.textureCoordSet = textureCoordSet;
			TextureScale = new Vec2( 1, 1 );
		}

		public TextureAddressingMode TextureAddressingMode { get; set; }
		public Vec2 TextureScroll { get; set; }
		public Radian TextureRotate { get; set; }
		public Vec2 TextureScale { get; set; }

		public void SetTextureName( string name )
		{
			textureName = name;
		}

		public void SetScrollAnimation( Vec2 speed )
		{
			scrollAnimation = speed;
		}

		public void SetRotateAnimation( float speed )
		{
			rotateAnimation = speed;
		}

		public void SetColorOperation( LayerBlendOperation operation )
		{
			colorOperation = operation;
		}
	}
}
