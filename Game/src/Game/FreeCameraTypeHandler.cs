/*
 * Drives a free-flying map camera from bound input actions, holding its own position and spherical
 * direction and copying them into the renderer's default camera each frame. When attached, it
 * starts from the map's editor camera, repairs invalid map camera ranges from the settings
 * defaults, and resets height and angles. Each tick it gathers key, screen-border and lift moves
 * into a temporary position and clamps it to the map's height and X/Y limits before storing it.
 * Mouse movement rotates or pans while relative mouse mode is on, and CenterOn shifts the camera
 * so a point or group of objects sits mid-screen.
 */
using System;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.FileSystem;
using Engine.Renderer;
using Engine.UISystem;
using Engine.MapSystem;
using GameEntities;

namespace Game
{
	public class FreeCameraTypeHandler : CameraTypeHandler
	{
		/// <summary>
		/// Lazily created singleton; it is cleared when the map is destroyed, so the next Instance
		/// access builds a fresh handler.
		/// </summary>
		protected static FreeCameraTypeHandler instance;
		/// <summary>
		/// World position of the eye, copied into the renderer camera in OnRender.
		/// </summary>
		Vec3 position;
		/// <summary>
		/// The view runs opposite to this vector: OnRender looks at position minus it, so
		/// subtracting it moves toward what is on screen.
		/// </summary>
		protected SphereDir direction;
		/// <summary>
		/// Previous tick's "mouse action held" state, used to delay switching relative mouse mode.
		/// </summary>
		bool lastMouseRelativeMode;

		public static FreeCameraTypeHandler Instance
		{
			get
			{
				if( instance == null )
					instance = new FreeCameraTypeHandler();
				return instance;
			}
		}

		/// <summary>
		/// Unsubscribes first so the destroyed map keeps no reference to this handler, then
		/// detaches and drops the singleton.
		/// </summary>
		protected override void OnMapDestroying( Entity map )
		{
			map.Destroying -= OnMapDestroying;

			SetDetached();
			instance = null;
		}

		public Vec3 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Converts between a vector and the stored SphereDir on each access.
		/// </summary>
		public Vec3 Direction
		{
			get { return direction.GetVector(); }
			set { direction = SphereDir.FromVector( value ); }
		}

		/// <summary>
		/// Only the X and Y of the editor camera position survive, because ResetCamera then
		/// overwrites the height and both angles.
		/// </summary>
		protected override void OnOwnerAttach( EControl owner )
		{
			base.OnOwnerAttach( owner );

			//set default camera position
			{
				var map = Map.Instance;
				position = map.EditorCameraPosition;
				direction = map.EditorCameraDirection;
			}

			//check values and set to default
			Range cameraDistanceRange = GameMap.Instance.Camera_Free_DistanceRange;
			// A range whose maximum is below its minimum is replaced by the default from
			// GameMap.Settings.
			if( cameraDistanceRange.Maximum < cameraDistanceRange.Minimum )
				GameMap.Instance.Camera_Free_DistanceRange = GameMap.Settings.Camera_Free_DistanceRange;
			// A negative first bound is treated as invalid and replaced by the default.
			if( GameMap.Instance.Camera_Free_CenterOffsetRange.Minimum < 0 )
				GameMap.Instance.Camera_Free_CenterOffsetRange = GameMap.Settings.Camera_Free_CenterOffsetRange;

			Range cameraAngleRange = GameMap.Instance.Camera_Free_AngleRange;
			if( cameraAngleRange.Maximum < cameraAngleRange.Minimum )
				GameMap.Instance.Camera_Free_AngleRange = GameMap.Settings.Camera_Free_AngleRange;

			ResetCamera( "" );
		}

		/// <summary>
		/// Position and look target are pushed to the renderer camera every frame, so any change to
		/// position shows on the next render.
		/// </summary>
		protected override void OnRender( EControl owner, GuiRenderer renderer )
		{
			base.OnRender( owner, renderer );

			var camera = RendererWorld.Instance.DefaultCamera;

			camera.NearClipDistance = Map.Instance.GetRealNearFarClipDistance().Minimum;
			camera.FarClipDistance = Map.Instance.GetRealNearFarClipDistance().Maximum;
			camera.FixedUp = Vec3.ZAxis;
			{
				// A zero handler Fov means "not set", so the map's own Fov is used.
				camera.Fov = CameraTypeHandler.Fov == (Degree)0 ? Map.Instance.Fov : CameraTypeHandler.Fov;

				camera.Position = position;
				camera.LookAt( position - ( direction.GetVector() * 100 ) );
			}
		}

		protected override void OnTick( EControl owner, float delta )
		{
			base.OnTick( owner, delta );

			// Moves are built on copies so the height clamp below can still use the old position
			// as the segment start.
			Vec3 tempPosition = position;
			SphereDir tempDirection = direction;

			// Step scales with frame time; for example speed 20 and delta 0.05 give a step of 1,
			// or 5 with the boost held.
			float speed = Input.IsActive( CameraVelocityBoost ) ? 100.0f : 20.0f;
			float step = speed * delta;

			//zoom
			if( Input.IsActive( In ) )
				tempPosition -= tempDirection.GetVector() * step * GameMap.Settings.Camera_Free_ZoomSensitivity;
			if( Input.IsActive( Out ) )
				tempPosition += tempDirection.GetVector() * step * GameMap.Settings.Camera_Free_ZoomSensitivity;

			//key move
			Vec2 horizontalDirection = tempDirection.GetVector().ToVec2().GetNormalizeFast();
			Vec2 keySensitivity = GameMap.Settings.Camera_Free_ScrollSensitivity_KeyPress;

			if( Input.IsActive( Forward ) )
				tempPosition -= new Vec3( horizontalDirection.X * step * keySensitivity.Y, horizontalDirection.Y * step * keySensitivity.Y, 0 );

			if( Input.IsActive( Backward ) )
				tempPosition += new Vec3( horizontalDirection.X * step * keySensitivity.Y, horizontalDirection.Y * step * keySensitivity.Y, 0 );

			// Left and Right offset the horizontal angle by a quarter turn either way to get a
			// sideways vector at zero pitch.
			if( Input.IsActive( Left ) )
				tempPosition -= new SphereDir( tempDirection.Horizontal + MathFunctions.PI / 2, 0 ).GetVector() * step * keySensitivity.X;

			if( Input.IsActive( Right ) )
				tempPosition -= new SphereDir( tempDirection.Horizontal - MathFunctions.PI / 2, 0 ).GetVector() * step * keySensitivity.X;

			//screen border move
			Vec2 mousePosition = EngineApp.Instance.MousePosition;
			// Mouse coordinates are 0 to 1 across the window; outside that range border scrolling
			// is skipped.
			if( mousePosition.X >= 0 && mousePosition.X <= 1 && mousePosition.Y >= 0 && mousePosition.Y <= 1 )
			{
				float border = GameMap.Settings.Camera_Border;
				Vec2 borderSensitivity = GameMap.Settings.Camera_Free_ScrollSensitivity_Border;
				bool mouseControl = Input.IsActive( Rotate ) || Input.IsActive( Move ) || Input.IsActive( Pan );

				// With border 0.05, a cursor at Y 0.03 moves forward as the Forward key does,
				// unless a mouse action is held.
				if( mousePosition.Y < border && !mouseControl )
					tempPosition -= new Vec3( horizontalDirection.X * step * borderSensitivity.Y, horizontalDirection.Y * step * borderSensitivity.Y, 0 );

				if( mousePosition.Y > 1 - border && !mouseControl )
					tempPosition += new Vec3( horizontalDirection.X * step * borderSensitivity.Y, horizontalDirection.Y * step * borderSensitivity.Y, 0 );

				if( mousePosition.X < border && !mouseControl )
					tempPosition -= new SphereDir( tempDirection.Horizontal + MathFunctions.PI / 2, 0 ).GetVector() * step * borderSensitivity.X;

				if( mousePosition.X > 1 - border && !mouseControl )
					tempPosition -= new SphereDir( tempDirection.Horizontal - MathFunctions.PI / 2, 0 ).GetVector() * step * borderSensitivity.X;
			}

			//lift
			if( Input.IsActive( Lift ) )
				tempPosition += new Vec3( 0, 0, 5 * step );

			// Lift and Drop change only Z, at five units per step.
			if( Input.IsActive( Drop ) )
				tempPosition += new Vec3( 0, 0, -5 * step );

			//keep height inside the distance range
			Range distanceRange = GameMap.Instance.Camera_Free_DistanceRange;
			// If the new height leaves the distance range, the move is cut back along the segment
			// from the old position to where it meets the limit plane, keeping its direction.
			if( tempPosition.Z < distanceRange.Minimum )
			{
				Plane plane = new Plane( Vec3.ZAxis, distanceRange.Minimum );
				float scale;
				if( plane.LineIntersection( position, tempPosition, out scale ) )
					tempPosition = position + scale * ( tempPosition - position );
			}
			if( tempPosition.Z > distanceRange.Maximum )
			{
				Plane plane = new Plane( Vec3.ZAxis, distanceRange.Maximum );
				float scale;
				if( plane.LineIntersection( position, tempPosition, out scale ) )
					tempPosition = position + scale * ( tempPosition - position );
			}

			//can't go past the border
			if( System.Math.Abs( tempPosition.X ) > GameMap.Instance.Camera_Free_CenterOffsetRange.Minimum )
				tempPosition.X = GameMap.Instance.Camera_Free_CenterOffsetRange.Minimum * System.Math.Sign( tempPosition.X );
			// X is limited by the first bound of the centre offset range and Y by the second, each
			// mirrored around zero by the sign.
			if( System.Math.Abs( tempPosition.Y ) > GameMap.Instance.Camera_Free_CenterOffsetRange.Maximum )
				tempPosition.Y = GameMap.Instance.Camera_Free_CenterOffsetRange.Maximum * System.Math.Sign( tempPosition.Y );

			position = tempPosition;

			//mouse relative mode while rotating or moving with the mouse
			if( Simulation.TickTime > 0 )
			{
				bool mouseRelativeMode = Input.IsActive( Rotate ) || Input.IsActive( Move ) || Input.IsActive( Pan );
				// Relative mode is changed only when the previous tick also had a mouse action
				// held, so it turns on from the second such tick and off on the first tick after
				// release.
				if( EngineApp.Instance.MouseRelativeMode != mouseRelativeMode && lastMouseRelativeMode )
					EngineApp.Instance.MouseRelativeMode = mouseRelativeMode;
				lastMouseRelativeMode = mouseRelativeMode;
			}
		}

		/// <summary>
		/// Each action method here only returns true; Input.IsActive takes the method itself to
		/// identify the action, and the attribute flags set how it is bound.
		/// </summary>
		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Forward(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Backward(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Left(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Right(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Lift(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Drop(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool In(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Out(string value)
		{ return true; }

		/// <summary>
		/// The boost action also carries NoAddToSettings, unlike the other actions.
		/// </summary>
		[InputAttribute( InputAttribute.Flag.DisableInGUII | InputAttribute.Flag.NoAddToSettings )]
		public bool CameraVelocityBoost(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Rotate(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Move(string value)
		{ return true; }

		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public bool Pan(string value)
		{ return true; }

		/// <summary>
		/// Sets height to the distance maximum, faces 90 degrees horizontally and pitches to the
		/// middle of the angle range; for 30 to 70 degrees that is 50 degrees, in radians.
		/// </summary>
		[InputAttribute( InputAttribute.Flag.DisableInGUII )]
		public override bool ResetCamera(string value)
		{
			//set camera max position
			position.Z = GameMap.Instance.Camera_Free_DistanceRange.Maximum;

			direction.Horizontal = MathFunctions.DegToRad(90);
			//it is the middle of the range
			direction.Vertical = MathFunctions.DegToRad((GameMap.Instance.Camera_Free_AngleRange.Minimum) + ((GameMap.Instance.Camera_Free_AngleRange.Maximum - GameMap.Instance.Camera_Free_AngleRange.Minimum) / 2.0f));

			return true;
		}

		/// <summary>
		/// Rotation and panning both need relative mouse mode, which OnTick turns on while Rotate,
		/// Move or Pan is held.
		/// </summary>
		protected override void OnMouseMove( EControl owner )
		{
			base.OnMouseMove( owner );

			//look
			if( Input.IsActive( Rotate ) && EngineApp.Instance.MouseRelativeMode )
			{
				Range angleRange = GameMap.Instance.Camera_Free_AngleRange;

				//out of range, set to the middle of the range
				if( !( direction.Vertical >= MathFunctions.DegToRad( angleRange.Minimum ) &&
					direction.Vertical <= MathFunctions.DegToRad( angleRange.Maximum ) ) )
				{
					// A pitch already outside the range is first reset to its middle so the step
					// below starts valid.
					direction.Vertical = MathFunctions.DegToRad( angleRange.Minimum + ( angleRange.Maximum - angleRange.Minimum ) / 2.0f );
				}

				SphereDir tempDirection = direction;
				Vec2 mouseOffset = AspectRatio.Correct( owner.MousePosition, true );
				tempDirection.Horizontal += mouseOffset.X * GameMap.Settings.Camera_Free_RotateSensitivity_MouseMove.X;
				tempDirection.Vertical += mouseOffset.Y * GameMap.Settings.Camera_Free_RotateSensitivity_MouseMove.Y;
				// Yaw is always applied and wrapped into one full turn.
				tempDirection.Horizontal = MathFunctions.RadiansNormalize360( tempDirection.Horizontal );

				direction.Horizontal = tempDirection.Horizontal;

				// A pitch step that would leave the range is dropped whole; at 69 degrees in a 30
				// to 70 range, a 3 degree step is ignored.
				if( tempDirection.Vertical >= MathFunctions.DegToRad( angleRange.Minimum ) &&
					tempDirection.Vertical <= MathFunctions.DegToRad( angleRange.Maximum ) )
				{
					direction.Vertical = tempDirection.Vertical;
				}
			}

			//pan
			if( ( Input.IsActive( Move ) || Input.IsActive( Pan ) ) && EngineApp.Instance.MouseRelativeMode )
			{
				float speed = Input.IsActive( CameraVelocityBoost ) ? 100.0f : 20.0f;
				// Move and Pan drive the camera in opposite directions, since Pan flips the sign.
				float moveSpeed = speed * ( Input.IsActive( Move ) ? 1.0f : -1.0f );

				Vec3 tempPosition = position;
				SphereDir tempDirection = direction;
				Vec2 mouseOffset = AspectRatio.Correct( owner.MousePosition, true );
				Vec2 horizontalDirection = tempDirection.GetVector().ToVec2().GetNormalizeFast();
				Vec2 borderSensitivity = GameMap.Settings.Camera_Free_ScrollSensitivity_Border;

				// The pan is not scaled by frame time; vertical mouse offset moves along the
				// flattened view direction and horizontal offset moves sideways.
				tempPosition += new Vec3( mouseOffset.Y * horizontalDirection.X * moveSpeed * borderSensitivity.Y,
					mouseOffset.Y * horizontalDirection.Y * moveSpeed * borderSensitivity.Y, 0 );
				tempPosition += mouseOffset.X * new SphereDir( tempDirection.Horizontal + MathFunctions.PI / 2, 0 ).GetVector() * moveSpeed * borderSensitivity.X;

				// Uses the same X/Y limits as OnTick.
				if( System.Math.Abs( tempPosition.X ) > GameMap.Instance.Camera_Free_CenterOffsetRange.Minimum )
					tempPosition.X = GameMap.Instance.Camera_Free_CenterOffsetRange.Minimum * System.Math.Sign( tempPosition.X );
				if( System.Math.Abs( tempPosition.Y ) > GameMap.Instance.Camera_Free_CenterOffsetRange.Maximum )
					tempPosition.Y = GameMap.Instance.Camera_Free_CenterOffsetRange.Maximum * System.Math.Sign( tempPosition.Y );

				position = tempPosition;
			}
		}

		/// <summary>
		/// 카메라 중심을 MapObjects의 중심으로 설정합니다.
		/// </summary>
		public void CenterOn( System.Collections.ObjectModel.ReadOnlyCollection<MapObject> mapObjects )
		{
			// 점들의 중앙 지점을 구한다.
			Vec3 totalPosition = new Vec3( 0f, 0f, 0f );
			// A null or empty collection leaves the camera unchanged.
			if( mapObjects == null )
				return;
			if( mapObjects.Count < 1 )
				return;
			foreach( var mo in mapObjects )
				totalPosition += mo.Position;
			// Mean of positions; (0,0,0) and (4,2,0) give (2,1,0).
			totalPosition /= mapObjects.Count;

			// 해당 지점을 향해 카메라를 돌린다.
			CenterOn( totalPosition );
		}

		/// <summary>
		/// 카메라 중심을 position으로 설정합니다.
		/// </summary>
		public void CenterOn( Vec3 position )
		{
			// If the target is above the camera, the renderer camera is raised by twice the gap
			// first; at Z 10 with a target at Z 14 it moves to Z 18, and the ray below starts from
			// there.
			if( position.Z > RendererWorld.Instance.DefaultCamera.Position.Z )
				RendererWorld.Instance.DefaultCamera.Position = RendererWorld.Instance.DefaultCamera.Position +
					new Vec3( 0f, 0f, 2f * ( position.Z - RendererWorld.Instance.DefaultCamera.Position.Z ) );

			// 현재 viewport에서 정가운데 위치한 지점의 Ray를 구한다.
			Ray ray = RendererWorld.Instance.DefaultCamera.GetCameraToViewportRay( new Vec2( .5f, .5f ) );
			// This finds where the view-centre ray crosses the target's height, then shifts the
			// camera by the gap between that point and the target. The view direction is kept, so
			// the target lands in the middle of the screen. A level ray (Direction.Z of 0) gives a
			// division by zero here.
			// 해당 포지션까지 이동하도록 한다.
			Instance.Position = RendererWorld.Instance.DefaultCamera.Position + ( position - ray.GetPointOnRay( ( position.Z - ray.Origin.Z ) / ray.Direction.Z ) );
		}
	}
}
