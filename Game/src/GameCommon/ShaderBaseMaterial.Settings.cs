using System;
using System.Collections.Generic;
using System.ComponentModel;
using Engine;
using Engine.MathEx;
using Engine.Renderer;

namespace GameCommon
{
	// The settings of the shader base material, its map items, and the shader technique that
	// ShaderBaseMaterial.cs builds before it falls back to the fixed-function one.
	public partial class ShaderBaseMaterial : HighLevelMaterial
	{
		public enum MaterialBlendingTypes
		{
			Opaque,
			AlphaAdd,
			AlphaBlend,
		}

		public enum TexCoordIndexes
		{
		}

		/// <summary>A texture layer of the material: its file, texture coordinates and transform.</summary>
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public class MapItem
		{
			internal ShaderBaseMaterial owner;
			string texture = "";
			TexCoordIndexes texCoord;
			bool clamp;
			TransformItem transform;

			public MapItem()
			{
				transform = new TransformItem();
			}

			/// <summary>Another texture rebuilds the owner's base material when it is built.</summary>
			public string Texture
			{
				get { return texture; }
				set
				{
					texture = value ?? "";
					if( owner != null && owner.IsBaseMaterialInitialized() )
						owner.UpdateBaseMaterial();
				}
			}

			public TexCoordIndexes TexCoord
			{
				get { return texCoord; }
			}

			public bool Clamp
			{
				get { return clamp; }
			}

			public TransformItem Transform { get { return transform; } }
		}

		public class DiffuseMapItem : MapItem
		{
			public enum MapBlendingTypes
			{
				Modulate,
				Add,
				AlphaBlend,
			}

			MapBlendingTypes blending;

			public MapBlendingTypes Blending
			{
				get { return blending; }
			}
		}

		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public class TransformItem
		{
			Vec2 scroll;
			Vec2 scale = new Vec2( 1, 1 );
			float rotate;
			AnimationItem animation;

			internal TransformItem()
			{
				animation = new AnimationItem( this );
			}

			public Vec2 Scroll
			{
				get { return scroll; }
			}

			public Vec2 Scale
			{
				get { return scale; }
				set { scale = value; }
			}

			/// <summary>The rotation in turns.</summary>
			public float Rotate
			{
				get { return rotate; }
			}

			public AnimationItem Animation { get { return animation; } }
		}

		public partial class AnimationItem
		{
			public Vec2 ScrollSpeed
			{
				get { return scrollSpeed; }
			}

			public float RotateSpeed
			{
				get { return rotateSpeed; }
			}
		}

		// The settings, as a plain opaque white material has them.
		MaterialBlendingTypes blendingType = MaterialBlendingTypes.Opaque;
		bool receiveShadows = true;
		bool culling = true;
		bool lightingEnabled = true;
		bool depthWrite = true;
		bool depthTestEnabled = true;
		bool fogEnabled = true;
		bool alphaReject;
		float alphaRejectThreshold = 0.5f;
		ColorValue diffuseColor = new ColorValue( 1, 1, 1 );
		float diffusePower = 1;
		ColorValue emissionColor = new ColorValue( 0, 0, 0 );
		float emissionPower = 1;
		ColorValue reflectionColor = new ColorValue( 0, 0, 0 );
		float reflectionPower = 1;
		ColorValue specularColor = new ColorValue( 0, 0, 0 );
		float specularPower = 1;
		float specularShininess = 20;
		Vec2 fadingByDistanceRange;

		DiffuseMapItem diffuse1Item = new DiffuseMapItem();
		DiffuseMapItem diffuse2Item = new DiffuseMapItem();
		DiffuseMapItem diffuse3Item = new DiffuseMapItem();
		DiffuseMapItem diffuse4Item = new DiffuseMapItem();
		MapItem emissionItem = new MapItem();
		MapItem normalTexture = new MapItem();
		MapItem detailMap = new MapItem();
		MapItem dirtMap = new MapItem();
		MapItem glossMap = new MapItem();

		// Values computed from the settings.
		ColorValue diffuseScale;
		ColorValue emissionScale;
		ColorValue reflectionScale;
		ColorValue specularScale;
		Vec2 fadingByDistanceParams;
		CompareFunction alphaCompareFunction;
		byte alphaRejectValue;

		string programError;
		List<Pass> renderPasses;
		// The light position last set on each pass, valid while the light colour is cachedLightColor.
		Dictionary<Pass, Vec4> lightPassCache;
		ColorValue? cachedLightColor;

		public ShaderBaseMaterial()
		{
			UpdateScalesAndRegisterMapItems();
		}

		public ColorValue DiffuseScale { get { return diffuseScale; } }

		public ColorValue EmissionScale { get { return emissionScale; } }

		public ColorValue SpecularScale { get { return specularScale; } }

		public float SpecularShininess { get { return specularShininess; } }

		/// <summary>The fifth layer, added over the diffuse layers.</summary>
		public MapItem EmissionMap { get { return emissionItem; } }

		public MapItem SpecularMap { get { return glossMap; } }

		void UpdateDiffuseScale()
		{
			diffuseScale = diffuseColor * diffusePower;
		}

		void UpdateEmissionScale()
		{
			emissionScale = emissionColor * emissionPower;
		}

		void UpdateReflectionScale()
		{
			reflectionScale = reflectionColor * reflectionPower;
		}

		void UpdateSpecularScale()
		{
			specularScale = specularColor * specularPower;
		}

		// The fade starts at the range's minimum and ends at its maximum; an empty range fades nothing.
		void UpdateFadingByDistance()
		{
			fadingByDistanceParams = fadingByDistanceRange.Y > fadingByDistanceRange.X ?
				new Vec2( fadingByDistanceRange.X, 1 / ( fadingByDistanceRange.Y - fadingByDistanceRange.X ) ) : Vec2.Zero;
		}

		// An alpha-tested material rejects the pixels under its threshold; the others keep every pixel.
		void UpdateAlphaReject()
		{
			alphaCompareFunction = alphaReject ? CompareFunction.GreaterEqual : CompareFunction.AlwaysPass;
			alphaRejectValue = (byte)( alphaRejectThreshold * 255 );
		}

		void RegisterMapItem( MapItem item )
		{
			item.owner = this;
		}

		/// <summary>Builds the shader technique; a render system without shader model 3 asks for the
		/// fixed-function one instead. A program that fails to build leaves its error in programError.</summary>
		bool TryCreateShaderTechnique( out bool useFixedFunction )
		{
			useFixedFunction = !RenderSystem.Instance.HasShaderModel3();
			if( useFixedFunction )
				return false;

			const string source = "Materials/Common/ShaderBase.cg_hlsl";
			GpuProgram vertexProgram = GpuProgramCacheManager.Instance.AddProgram( Name + "_Vertex", GpuProgramType.Vertex, source, "main_vp", out programError );
			GpuProgram fragmentProgram = vertexProgram == null ? null :
				GpuProgramCacheManager.Instance.AddProgram( Name + "_Fragment", GpuProgramType.Fragment, source, "main_fp", out programError );
			if( fragmentProgram == null )
				return false;

			Pass pass = BaseMaterial.CreateTechnique().CreatePass();
			pass.VertexProgramName = vertexProgram.Name;
			pass.FragmentProgramName = fragmentProgram.Name;
			GpuProgramParameters parameters = pass.FragmentProgramParameters;
			parameters.SetNamedConstant( "diffuseScale", diffuseScale.ToVec4() );
			parameters.SetNamedConstant( "emissionScale", emissionScale.ToVec4() );
			parameters.SetNamedConstant( "reflectionScale", reflectionScale.ToVec4() );
			parameters.SetNamedConstant( "specularScale", new Vec4( specularScale.Red, specularScale.Green, specularScale.Blue, specularShininess ) );
			parameters.SetNamedConstant( "fadingByDistance", new Vec4( fadingByDistanceParams.X, fadingByDistanceParams.Y, 0, 0 ) );
			foreach( MapItem item in new MapItem[] { diffuse1Item, diffuse2Item, diffuse3Item, diffuse4Item, emissionItem,
				normalTexture, detailMap, dirtMap, glossMap } )
			{
				if( !string.IsNullOrEmpty( item.Texture ) )
					pass.CreateTextureUnitState( item.Texture, (int)item.TexCoord );
			}
			RegisterPass( pass );
			return true;
		}

		/// <summary>Sets the light on a pass that renders an object; a pass keeps its light constants
		/// while the same light renders it.</summary>
		void ApplyLightToPass( Pass pass, Vec4 lightPosition, ColorValue lightColor )
		{
			if( lightPassCache == null )
				lightPassCache = new Dictionary<Pass, Vec4>();
			if( !cachedLightColor.Equals( lightColor ) )
			{
				lightPassCache.Clear();
				cachedLightColor = lightColor;
			}
			Vec4 cachedPosition;
			if( lightPassCache.TryGetValue( pass, out cachedPosition ) && cachedPosition.Equals( lightPosition ) )
				return;
			lightPassCache[ pass ] = lightPosition;
			pass.FragmentProgramParameters.SetNamedConstant( "lightPosition", lightPosition );
			pass.FragmentProgramParameters.SetNamedConstant( "lightColor", lightColor.ToVec4() );
		}
	}
}
