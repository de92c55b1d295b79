using Engine.MapSystem;
using Engine.MathEx;

namespace GameCommon
{
	public class WaterPlaneType : MapObjectType
	{
	}

	/// <summary>
	/// A plane of water on the map. Its material, built when the plane is created, shows the water
	/// in the plane's deep, shallow and reflection colours.
	/// </summary>
	public class WaterPlane : MapObject
	{
		ColorValue deepColor = new ColorValue( 0, 0.3f, 0.5f );
		ColorValue shallowColor = new ColorValue( 0, 0.7f, 0.7f );
		ColorValue reflectionColor = new ColorValue( 1, 1, 1 );
		WaterPlaneHighLevelMaterial material;

		public ColorValue DeepColor
		{
			get { return deepColor; }
		}

		public ColorValue ShallowColor
		{
			get { return shallowColor; }
		}

		public ColorValue ReflectionColor
		{
			get { return reflectionColor; }
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );

			material = new WaterPlaneHighLevelMaterial();
			material.AttachWaterPlane( this );
			material.UpdateBaseMaterial();
		}

		protected override void OnDestroy()
		{
			if( material != null )
			{
				// The plane's reflection goes with it, so the material stops naming it first.
				material.RemoveReflectionMapFromMaterial();
				material.Dispose();
				material = null;
			}
			base.OnDestroy();
		}
	}
}
