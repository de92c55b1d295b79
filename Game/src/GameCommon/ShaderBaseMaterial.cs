/*
 * Builds the rendering techniques of a shader-based material and tears them down again.
 * Initialization first tries a shader technique; if that fails and either a fixed-function
 * fallback is requested or the resource editor is running, any partial state is released and a
 * single fixed-function pass is built from the scale values and up to five texture layers. Passes
 * registered through RegisterPass are kept in a shared list so ApplyLightToPass runs on each
 * rendered object, and ReleaseBaseMaterial unsubscribes them, clears the light caches, evicts GPU
 * programs and removes all techniques.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Engine;
using Engine.FileSystem;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.MathEx;

namespace GameCommon
{
    /////////////////////////////////////////

    public partial class ShaderBaseMaterial : HighLevelMaterial
    {
        /// <summary>
        /// Subscribes the pass to the per-object render callback once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        void RegisterPass( Pass pass )
        {
            // The list is created on first use, so it stays null until a pass has been registered.
            if( renderPasses == null )
                renderPasses = new List<Pass>();

            // Subscribing the same pass twice would make ApplyLightToPass run twice per object, so
            // repeated registrations are ignored.
            if( renderPasses.Contains( pass ) )
                return;

            pass.RenderObjectPass += ApplyLightToPass;
            renderPasses.Add( pass );
        }

        //

        /// <summary>
        /// Creates a fixed function technique.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        void CreateFixedFunctionTechnique()
        {
            BaseMaterial.ReceiveShadows = receiveShadows;

            Technique technique = BaseMaterial.CreateTechnique();
            Pass pass = technique.CreatePass();
            pass.NormalizeNormals = true;

            // Ambient and diffuse both take DiffuseScale, so the base layer responds equally to
            // ambient and direct light.
            pass.Ambient = DiffuseScale;
            pass.Diffuse = DiffuseScale;
            // With an emission map the glow comes from the added texture unit below, so the
            // constant self-illumination is set only when no emission texture is named.
            if( string.IsNullOrEmpty( EmissionMap.Texture ) )
                pass.SelfIllumination = EmissionScale;
            if( string.IsNullOrEmpty( SpecularMap.Texture ) )
                pass.Specular = SpecularScale;
            pass.Shininess = SpecularShininess;

            pass.AlphaRejectFunction = alphaCompareFunction;
            pass.AlphaRejectValue = alphaRejectValue;
            pass.Lighting = lightingEnabled;
            if( !culling )
                pass.CullingMode = CullingMode.None;
            pass.DepthWrite = depthWrite;
            pass.DepthCheck = depthTestEnabled;

            // Additive blending would brighten fogged areas, so fog is turned off for AlphaAdd as
            // well as when fog is disabled.
            if( !fogEnabled || blendingType == MaterialBlendingTypes.AlphaAdd )
                pass.SetFogOverride( FogMode.None, new ColorValue( 0, 0, 0 ), 0, 0, 0 );

            if( blendingType != MaterialBlendingTypes.Opaque )
            {
                // This overrides the depthWrite value set above for every non-opaque type; blend
                // factors are changed only for AlphaAdd and AlphaBlend.
                pass.DepthWrite = false;

                switch( blendingType )
                {
                case MaterialBlendingTypes.AlphaAdd:
                    pass.SourceBlendFactor = SceneBlendFactor.SourceAlpha;
                    pass.DestBlendFactor = SceneBlendFactor.One;
                    break;

                case MaterialBlendingTypes.AlphaBlend:
                    pass.SourceBlendFactor = SceneBlendFactor.SourceAlpha;
                    pass.DestBlendFactor = SceneBlendFactor.OneMinusSourceAlpha;
                    break;
                }
            }

            // Indices 1 to 4 are the diffuse layers and 5 is the emission map; each present
            // texture becomes one texture unit in that order.
            for( int index = 1; index <= 5; index++ )
            {
                MapItem mapItem = null;
                switch( index )
                {
                case 1:
                    mapItem = diffuse1Item;
                    break;
                case 2:
                    mapItem = diffuse2Item;
                    break;
                case 3:
                    mapItem = diffuse3Item;
                    break;
                case 4:
                    mapItem = diffuse4Item;
                    break;
                case 5:
                    mapItem = emissionItem;
                    break;
                }

                // Layers without a texture name add no unit, so a material with only a first
                // diffuse map gets one unit.
                if( string.IsNullOrEmpty( mapItem.Texture ) )
                    continue;

                TextureUnitState unit = pass.CreateTextureUnitState( mapItem.Texture, (int)mapItem.TexCoord );

                if( mapItem.Clamp )
                    unit.TextureAddressingMode = TextureAddressingMode.Clamp;

                TransformItem transform = mapItem.Transform;
                AnimationItem animation = transform.Animation;

                if( transform.Scroll != Vec2.Zero )
                    unit.TextureScroll = transform.Scroll;

                // Rotate is a fraction of a full turn: 0.25 gives 0.25 × 2π = π/2 radians.
                if( transform.Rotate != 0 )
                    unit.TextureRotate = new Radian( transform.Rotate * MathFunctions.PI * 2 );

                // The unit scale is the inverse of the item scale, and the scroll is shifted so
                // scaling happens around the texture centre. For Scale (2, 2): TextureScale
                // becomes (0.5, 0.5) and the scroll changes by -((1,1) - (2,2)) / 2 = +(0.5, 0.5).
                // A zero component stays zero rather than dividing by zero.
                if( transform.Scale != new Vec2( 1, 1 ) )
                {
                    Vec2 scale = Vec2.Zero;
                    if( transform.Scale.X != 0 )
                        scale.X = 1.0f / transform.Scale.X;
                    if( transform.Scale.Y != 0 )
                        scale.Y = 1.0f / transform.Scale.Y;
                    unit.TextureScale = scale;
                    unit.TextureScroll = unit.TextureScroll - ( new Vec2( 1, 1 ) - transform.Scale ) / 2;
                }

                // Both animation speeds are passed negated to the unit.
                if( animation.ScrollSpeed != Vec2.Zero )
                    unit.SetScrollAnimation( -animation.ScrollSpeed );
                if( animation.RotateSpeed != 0 )
                    unit.SetRotateAnimation( -animation.RotateSpeed );

                // Only layers 2 to 4 use their own blending mode; layer 1 keeps the unit's default
                // operation, and the cast relies on these items being DiffuseMapItem.
                if( index > 1 && index < 5 )
                {
                    switch( ( (DiffuseMapItem)mapItem ).Blending )
                    {
                    case DiffuseMapItem.MapBlendingTypes.Add:
                        unit.SetColorOperation( LayerBlendOperation.Add );
                        break;

                    case DiffuseMapItem.MapBlendingTypes.Modulate:
                        unit.SetColorOperation( LayerBlendOperation.Modulate );
                        break;

                    case DiffuseMapItem.MapBlendingTypes.AlphaBlend:
                        unit.SetColorOperation( LayerBlendOperation.AlphaBlend );
                        break;
                    }
                }

                // Emission is always added on top of the layers beneath it.
                if( index == 5 )
                    unit.SetColorOperation( LayerBlendOperation.Add );
            }
        }

        //

        /// <summary>
        /// Releases the passes, GPU programs and techniques of the base material.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        void ReleaseBaseMaterial()
        {
            Material shadowCasterMaterial = BaseMaterial.ShadowTextureCasterMaterial;
            // The caster material is detached from BaseMaterial before it is disposed.
            if( shadowCasterMaterial != null )
            {
                BaseMaterial.ShadowTextureCasterMaterial = null;
                shadowCasterMaterial.Dispose();
            }

            // Unsubscribing keeps the released passes from calling ApplyLightToPass later.
            if( renderPasses != null )
            {
                foreach( Pass pass in renderPasses )
                    pass.RenderObjectPass -= ApplyLightToPass;
                renderPasses.Clear();
            }

            if( lightPassCache != null )
                lightPassCache.Clear();
            // Resetting the cached light colour goes with clearing the light pass cache.
            cachedLightColor = null;

            // Program names are read from the passes, so the cache eviction must happen before
            // RemoveAllTechniques deletes those passes.
            foreach( Technique technique in BaseMaterial.Techniques )
            {
                foreach( Pass pass in technique.Passes )
                {
                    GpuProgram program = GpuProgramManager.Instance.GetByName( pass.VertexProgramName );
                    if( program != null )
                        GpuProgramCacheManager.Instance.RemoveFromCache( program );

                    program = GpuProgramManager.Instance.GetByName( pass.FragmentProgramName );
                    if( program != null )
                        GpuProgramCacheManager.Instance.RemoveFromCache( program );
                }
            }

            BaseMaterial.RemoveAllTechniques();
        }

        /// <summary>
        /// This method is called on initialize base material.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override bool OnInitBaseMaterial()
        {
            if( !base.OnInitBaseMaterial() )
                return false;

            // Cleared first so that a failed build only reports an error set by this attempt.
            programError = null;

            bool useFixedFunction;
            // On failure useFixedFunction reports whether the fixed-function path may be used.
            if( TryCreateShaderTechnique( out useFixedFunction ) )
                return true;

            // The resource editor always gets a fixed-function fallback so a material whose shader
            // fails still shows. Releasing first drops whatever the failed shader attempt had
            // created.
            if( useFixedFunction || EngineApp.Instance.IsResourceEditor )
            {
                ReleaseBaseMaterial();
                CreateFixedFunctionTechnique();
                return true;
            }

            // The failure is logged only when an error was recorded; the method still
            // returns false either way.
            if( !string.IsNullOrEmpty( programError ) )
                Log.Fatal( programError );
            // Returning false reports the failed initialization to the base class.
            return false;
        }

        /// <summary>
        /// This method is called on destruction BaseMaterial class.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        protected override void OnClearBaseMaterial()
        {
            // Techniques and pass subscriptions are released before the base class clears its own
            // state.
            ReleaseBaseMaterial();
            base.OnClearBaseMaterial();
        }

        //

        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        void UpdateScalesAndRegisterMapItems()
        {
            // All scale and derived values are refreshed before the map items are registered.
            UpdateDiffuseScale();
            UpdateEmissionScale();
            UpdateReflectionScale();
            UpdateSpecularScale();
            UpdateFadingByDistance();
            UpdateAlphaReject();

            // Each of the nine map items is registered, including ones whose texture is empty.
            RegisterMapItem( diffuse1Item );
            RegisterMapItem( diffuse2Item );
            RegisterMapItem( diffuse3Item );
            RegisterMapItem( diffuse4Item );
            RegisterMapItem( normalTexture );
            RegisterMapItem( emissionItem );
            RegisterMapItem( detailMap );
            RegisterMapItem( dirtMap );
            RegisterMapItem( glossMap );
        }
    }
}
