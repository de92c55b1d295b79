/*
 * Builds and maintains the render material for an attached water plane. On base material init it
 * tries a shader technique whose vertex and fragment programs come from one source file, and falls
 * back to a plain fixed pipeline pass when shader model 3 or either program is unavailable.
 * Attaching a plane subscribes to scene fog changes, which rebuild the material, and Dispose
 * unsubscribes. UpdateParameters reads the owner's colors, so the owner must be attached before
 * the shader path runs.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Engine;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.PhysicsSystem;
using Engine.FileSystem;
using Engine.UISystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.SoundSystem;

namespace GameCommon
{
    [Browsable( false )]
    public partial class WaterPlaneHighLevelMaterial : HighLevelMaterial
    {
        /// <summary>
        /// Set by AttachWaterPlane; UpdateParameters reads its deep, shallow and reflection colors.
        /// </summary>
        WaterPlane owner;
        /// <summary>
        /// Texture unit 0 of the shader pass; stays null on the fixed pipeline path and is reset
        /// when the material is cleared.
        /// </summary>
        TextureUnitState reflectionTexture;

        public WaterPlaneHighLevelMaterial()
        {
        }

        internal void AttachWaterPlane( WaterPlane owner )
        {
            this.owner = owner;

            // Paired with the removal in Dispose so the scene manager stops calling into a
            // disposed material.
            SceneManager.Instance.FogChanged += SceneManager_FogChanged;
        }

        public override void Dispose()
        {
            SceneManager.Instance.FogChanged -= SceneManager_FogChanged;

            base.Dispose();
        }

        /// <summary>
        /// Binds engine-supplied values by name; it is applied to both the vertex and fragment
        /// parameters, so each program sees the same set.
        /// </summary>
        static void CreateGpuProgramParameters( GpuProgramParameters parameters )
        {
            parameters.SetNamedAutoConstant( "worldMatrix", GpuProgramParameters.AutoConstantType.WorldMatrix );
            parameters.SetNamedAutoConstant( "viewInverseMatrix", GpuProgramParameters.AutoConstantType.InverseViewMatrix );
            parameters.SetNamedAutoConstant(
                StringCodec.DecodeBase64Unicode( "YwBhAG0AZQByAGEAUABvAHMAaQB0AGkAbwBuAE8AYgBqAGUAYwB0AFMAcABhAGMAZQA=" ),
                GpuProgramParameters.AutoConstantType.CameraPositionObjectSpace );
            parameters.SetNamedAutoConstant( "fogParams", GpuProgramParameters.AutoConstantType.FogParams );
            parameters.SetNamedAutoConstant( "depthMapNearFarInvDist", GpuProgramParameters.AutoConstantType.SceneDepthRange );

            parameters.SetNamedAutoConstantFloat( "time", GpuProgramParameters.AutoConstantType.Time_0_X, 1000 );
        }

        void CreateFixedPipelineTechnique()
        {
            Technique technique = BaseMaterial.CreateTechnique();
            Pass pass = technique.CreatePass();
            // The fallback pass has a fixed bluish ambient color with black diffuse and specular,
            // so no owner colors or reflection are used.
            pass.Ambient = new ColorValue( 0.2f, 0.5f, 0.8f );
            pass.Diffuse = new ColorValue( 0, 0, 0 );
            pass.Specular = new ColorValue( 0, 0, 0 );
        }

        /// <summary>
        /// Builds the water's shader technique; without shader model 3 (or its programs) the
        /// fixed pipeline technique is needed instead.
        /// </summary>
        void CreateShaderTechnique( out bool needFixedPipeline )
        {
            // Starts true so every early return below selects the fallback technique.
            needFixedPipeline = true;
            if( !RenderSystem.Instance.HasShaderModel3() )
                return;

            const string source = "Materials/Common/WaterPlane.cg_hlsl";
            string error;
            // The fragment program is only requested if the vertex program was added; error then
            // holds whichever request failed, and that is what gets logged.
            GpuProgram vertexProgram = GpuProgramCacheManager.Instance.AddProgram( Name + "_Vertex", GpuProgramType.Vertex, source, "main_vp", out error );
            GpuProgram fragmentProgram = vertexProgram == null ? null :
                GpuProgramCacheManager.Instance.AddProgram( Name + "_Fragment", GpuProgramType.Fragment, source, "main_fp", out error );
            if( fragmentProgram == null )
            {
                Log.Warning( error );
                return;
            }
            needFixedPipeline = false;

            Pass pass = BaseMaterial.CreateTechnique().CreatePass();
            pass.VertexProgramName = vertexProgram.Name;
            pass.FragmentProgramName = fragmentProgram.Name;
            CreateGpuProgramParameters( pass.VertexProgramParameters );
            CreateGpuProgramParameters( pass.FragmentProgramParameters );
            // Created with an empty texture name and kept so the reflection map can later be set
            // or cleared on this unit.
            reflectionTexture = pass.CreateTextureUnitState( "", 0 );
            // Needs the pass and its parameters to exist, so it runs last.
            UpdateParameters();
        }

        protected override bool OnInitBaseMaterial()
        {
            // A failed base init stops here, and no technique is created.
            if( !base.OnInitBaseMaterial() )
                return false;

            bool needFixedPipeline;
            CreateShaderTechnique( out needFixedPipeline );
            if( needFixedPipeline )
                CreateFixedPipelineTechnique();

            return true;
        }

        protected override void OnClearBaseMaterial()
        {
            // Dropped before the techniques go, so RemoveReflectionMapFromMaterial cannot touch a
            // unit of a removed pass.
            reflectionTexture = null;

            //destroy programs
            {
                foreach( Technique technique in BaseMaterial.Techniques )
                {
                    foreach( Pass pass in technique.Passes )
                    {
                        // The null checks skip any lookup that finds no program, so cleanup does
                        // not fail when a pass has no program.
                        GpuProgram program = GpuProgramManager.Instance.GetByName( pass.VertexProgramName );
                        if( program != null )
                            GpuProgramCacheManager.Instance.RemoveFromCache( program );

                        program = GpuProgramManager.Instance.GetByName( pass.FragmentProgramName );
                        if( program != null )
                            GpuProgramCacheManager.Instance.RemoveFromCache( program );
                    }
                }

                // Runs after the cache entries are removed, so the next init adds the programs
                // again.
                BaseMaterial.RemoveAllTechniques();
            }

            base.OnClearBaseMaterial();
        }

        void SceneManager_FogChanged( bool fogModeChanged )
        {
            // Only a fog mode change triggers a rebuild, and only when the material exists.
            if( !fogModeChanged )
                return;
            if( !IsBaseMaterialInitialized() )
                return;
            UpdateBaseMaterial();
        }

        void SetParameter( string name, Vec4 value )
        {
            // Writes the constant into every pass's vertex and fragment parameters, skipping any
            // pass whose parameters are null.
            foreach( Technique technique in BaseMaterial.Techniques )
            {
                foreach( Pass pass in technique.Passes )
                {
                    GpuProgramParameters parameters = pass.VertexProgramParameters;
                    if( parameters != null )
                        parameters.SetNamedConstant( name, value );

                    parameters = pass.FragmentProgramParameters;
                    if( parameters != null )
                        parameters.SetNamedConstant( name, value );
                }
            }
        }

        public void RemoveReflectionMapFromMaterial()
        {
            if( reflectionTexture != null )
                reflectionTexture.SetTextureName( "" );
        }

        void SetParameters()
        {
            // Any single enabled compositor on the default viewport counts.
            bool compositorEnabled = false;
            foreach( CompositorInstance instance in RendererWorld.Instance.DefaultViewport.CompositorInstances )
            {
                if( instance.RealEnabled )
                    compositorEnabled = true;
            }

            Vec2 depthTexelOffset;
            // Direct3D, or no enabled compositor, gives (1, 0); otherwise (0, 1). For example, a
            // non-Direct3D system with one enabled compositor sends (0, 1, 0, 0).
            if( RenderSystem.Instance.IsDirect3D() || !compositorEnabled )
                depthTexelOffset = new Vec2( 1, 0 );
            else
                depthTexelOffset = new Vec2( 0, 1 );

            SetParameter( StringCodec.DecodeBase64Unicode( "eQBQAHIAbwBqAGUAYwB0AGkAbwBuAEMAbwBvAHIAZABTAGMAYQBsAGUA" ),
                new Vec4( depthTexelOffset.X, depthTexelOffset.Y, 0, 0 ) );
        }

        internal void UpdateParameters()
        {
            SetParameters();
            // The colors are read on each call, so an owner color change only reaches the shader
            // after UpdateParameters runs again.
            SetParameter( StringCodec.DecodeBase64Unicode( "ZABlAGUAcABDAG8AbABvAHIA" ), owner.DeepColor.ToVec4() );
            SetParameter( StringCodec.DecodeBase64Unicode( "cwBoAGEAbABsAG8AdwBDAG8AbABvAHIA" ), owner.ShallowColor.ToVec4() );
            SetParameter( "reflectionColor", owner.ReflectionColor.ToVec4() );
        }
    }
}
