/*
 * Draws a fill bar for one resource of the object tied to PlayerAvatar, using a child control that
 * grows from one edge of this control. Each render pass creates the child if needed, copies the
 * bar texture onto it and may resize this control to that texture. It then reads the current and
 * maximum amounts from a ResourceRegenerator and turns their ratio into the child's
 * parent-relative size, texture coordinates and position. The resource is stored by type name and
 * resolved through EntityTypes on every read.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.UISystem;
using Engine.MapSystem;
using GameEntities;
namespace Engine.UISystem
{
    [BaseTemplate]
    public class EResourceBar : EControl
    {
        /// <summary>
        /// Edge the bar grows from; OnRenderUI handles only the four enum values.
        /// </summary>
        Alignment align = Alignment.Left;
        Texture barTexture;
        string resourceName = "";
        /// <summary>
        /// Child control created on the first render and reused afterwards.
        /// </summary>
        EControl bar;
        public enum Alignment
        {
            Top,
            Bottom,
            Left,
            Right,
        }
        [Category( "Resource Bar" ), DefaultValue( Alignment.Left ), Serialize]
        public Alignment Align
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return align;
            }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                align = value;
            }
        }
        [Category( "Resource Bar" ), Editor( typeof( EditorTextureUITypeEditor ), typeof( UITypeEditor ) ), Serialize]
        public Texture BarTexture
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return barTexture;
            }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                barTexture = value;
            }
        }
        /// <summary>
        /// Serialized string form of Resource, hidden from the property grid so only the typed
        /// property is edited.
        /// </summary>
        [Browsable( false ), Serialize]
        public string resource
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return resourceName;
            }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                resourceName = value;
            }
        }
        [Category( "Resource Bar" )]
        public ResourceType Resource
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                // Looked up by name on every read; the cast fails if the found type is not a
                // ResourceType.
                return (ResourceType)EntityTypes.Instance.GetByName( resource );
            }
            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                // A null resource is stored as an empty name.
                resource = value != null ? value.Name : "";
            }
        }
        static EResourceBar()
        {
        }
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void OnRenderUI( GuiRenderer renderer )
        {
            base.OnRenderUI( renderer );
            if ( bar == null )
            {
                bar = new EControl();
                Controls.Add( bar );
            }
            //set image
            if ( BarTexture != bar.BackTexture )
                bar.BackTexture = BarTexture;
            // Runs only when there is no background texture, so the control takes the bar
            // texture's pixel size; the comparison skips reassigning a Size that already matches.
            if ( BackTexture == null && SizeByBackTexture && BarTexture != null )
            {
                Vec2i textureSize = BarTexture.Size;
                if ( Size.Type != ScaleType.Pixel || Size.Value.X != textureSize.X || Size.Value.Y != textureSize.Y )
                    Size = new ScaleValue( ScaleType.Pixel, new Vec2( textureSize.X, textureSize.Y ) );
            }
            // With no associated object the child keeps the layout from the last pass that had
            // one.
            if ( PlayerAvatar.AssociatedObject == null )
                return;
            float ratio = 0;
            ResourceRegenerator regenerator = ResourceRegenerator.Get( PlayerAvatar.AssociatedObject, Resource );
            // A zero maximum skips the division and leaves the bar empty.
            if ( regenerator != null && regenerator.ResourceMax != 0 )
            {
                ratio = regenerator.Resource / regenerator.ResourceMax;
            }
            float xSize = 1;
            float ySize = 1;
            float offset = 0;
            Vec2 realSize = Size.Value;
            GeneralWindow.OpaqueRegion opaque;
            // The opaque region is built once per bar and cached in UserDataBlock.
            if ( !UserDataBlock.Get( bar, out opaque ) )
            {
                opaque = new GeneralWindow.OpaqueRegion( bar );
                UserDataBlock.Set( bar, opaque );
            }
            Rect opaqueRect = (Rect)opaque;
            if ( align == Alignment.Top )
            {
                // Ratios of exactly 0 or 1 are kept, so an empty or full bar spans the whole
                // control, while partial ratios are mapped into the region's span: with Top 0.1
                // and Bottom 0.9, ratio 0.25 becomes 0.1 + 0.8 * 0.25 = 0.3.
                if ( ratio > 0 && ratio < 1.0f )
                    ratio = opaqueRect.Top + ( opaqueRect.Bottom - opaqueRect.Top ) * ratio;
                float yPixels = ratio * realSize.Y;
                bar.Size = new ScaleValue( ScaleType.Parent, new Vec2( xSize, ratio ) );
                // yPixels / realSize.Y equals ratio, so the bar shows the same fraction of the
                // texture as of the control's height and the image is cropped rather than
                // stretched.
                bar.BackTextureCoord = new Rect( offset, 0, offset + xSize, yPixels / realSize.Y );
                bar.Position = new ScaleValue( ScaleType.Parent, new Vec2( offset, 0 ) );
            }
            if ( align == Alignment.Bottom )
            {
                if ( ratio > 0 && ratio < 1.0f )
                    ratio = 1.0f - opaqueRect.Bottom + ( opaqueRect.Bottom - opaqueRect.Top ) * ratio;
                float yPixels = ratio * realSize.Y;
                bar.Size = new ScaleValue( ScaleType.Parent, new Vec2( xSize, ratio ) );
                bar.BackTextureCoord = new Rect( offset, 1.0f - yPixels / realSize.Y, offset + xSize, 1.0f );
                // Moves the bar down so that its lower edge meets the control's lower edge.
                bar.Position = new ScaleValue( ScaleType.Parent, new Vec2( offset, 1.0f - yPixels / realSize.Y ) );
            }
            if ( align == Alignment.Left )
            {
                if ( ratio > 0 && ratio < 1.0f )
                    ratio = opaqueRect.Left + ( opaqueRect.Right - opaqueRect.Left ) * ratio;
                float xPixels = ratio * realSize.X;
                bar.Size = new ScaleValue( ScaleType.Parent, new Vec2( ratio, ySize ) );
                bar.BackTextureCoord = new Rect( 0, offset, xPixels / realSize.X, offset + ySize );
                bar.Position = new ScaleValue( ScaleType.Parent, new Vec2( 0, offset ) );
            }
            if ( align == Alignment.Right )
            {
                if ( ratio > 0 && ratio < 1.0f )
                    ratio = 1.0f - opaqueRect.Right + ( opaqueRect.Right - opaqueRect.Left ) * ratio;
                float xPixels = ratio * realSize.X;
                bar.Size = new ScaleValue( ScaleType.Parent, new Vec2( ratio, ySize ) );
                bar.BackTextureCoord = new Rect( 1.0f - xPixels / realSize.X, offset, 1.0f, offset + ySize );
                // Shifts the bar so that its right edge meets the control's right edge.
                bar.Position = new ScaleValue( ScaleType.Parent, new Vec2( 1.0f - xPixels / realSize.X, offset ) );
            }
        }
    }
}
