// Engine stand-in: Engine.Renderer.Camera, data only (nothing is drawn): the camera's place and
// view, and the projection of a point of the world to the screen.
using System;
using Engine.MathEx;

namespace Engine.Renderer
{
	public class Camera
	{
		Vec3 position;
		Vec3 direction = Vec3.XAxis;
		Degree fov = new Degree( 90 );
		float nearClipDistance = 0.1f;
		float farClipDistance = 1000;
		Vec3 fixedUp = Vec3.ZAxis;

		public Vec3 Position
		{
			get { return position; }
			set { position = value; }
		}

		public Vec3 Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		public Degree Fov
		{
			get { return fov; }
			set { fov = value; }
		}

		public float NearClipDistance
		{
			get { return nearClipDistance; }
			set { nearClipDistance = value; }
		}

		public float FarClipDistance
		{
			get { return farClipDistance; }
			set { farClipDistance = value; }
		}

		/// <summary>The up direction that the camera keeps while it turns.</summary>
		public Vec3 FixedUp
		{
			get { return fixedUp; }
			set { fixedUp = value; }
		}

		/// <summary>Turns the camera to look at the point.</summary>
		public void LookAt( Vec3 point )
		{
			direction = point - position;
		}

		/// <summary>The camera's view direction and the screen's right and up, the fixed up direction up.</summary>
		void GetAxes( out Vec3 forward, out Vec3 right, out Vec3 up )
		{
			forward = direction;
			forward.Normalize();
			Vec3.Cross( ref forward, ref fixedUp, out right );
			right.Normalize();
			Vec3.Cross( ref right, ref forward, out up );
		}

		/// <summary>The ray from the camera through the point of the screen (0..1 from the left top),
		/// as long as the far clip distance: the inverse of ProjectToScreenCoordinates.</summary>
		public Ray GetCameraToViewportRay( Vec2 screenPosition )
		{
			Vec3 forward, right, up;
			GetAxes( out forward, out right, out up );
			float tan = (float)Math.Tan( (float)fov * Math.PI / 360.0 );
			float aspect = EngineApp.Instance != null ? EngineApp.Instance.ScreenGuiRenderer.AspectRatio : 1;
			Vec3 way = forward + right * ( ( screenPosition.X - 0.5f ) * 2 * tan * aspect ) + up * ( ( 0.5f - screenPosition.Y ) * 2 * tan );
			way.Normalize();
			return new Ray( position, way * farClipDistance );
		}

		/// <summary>The point's place on the screen (0..1 from the left top), seen from the camera;
		/// a point behind the camera lands outside the screen.</summary>
		public Vec2 ProjectToScreenCoordinates( Vec3 point )
		{
			Vec3 forward, right, up;
			GetAxes( out forward, out right, out up );
			Vec3 v = point - position;
			float depth = v.X * forward.X + v.Y * forward.Y + v.Z * forward.Z;
			if( depth <= 0 )
				return new Vec2( -1, -1 );
			float scale = 1.0f / (float)Math.Tan( (float)fov * Math.PI / 360.0 ) / depth;
			float aspect = EngineApp.Instance != null ? EngineApp.Instance.ScreenGuiRenderer.AspectRatio : 1;
			float x = ( v.X * right.X + v.Y * right.Y + v.Z * right.Z ) * scale / aspect;
			float y = ( v.X * up.X + v.Y * up.Y + v.Z * up.Z ) * scale;
			return new Vec2( 0.5f + x * 0.5f, 0.5f - y * 0.5f );
		}
	}
}
