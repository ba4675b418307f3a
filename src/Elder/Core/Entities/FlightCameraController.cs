using System;
using Elder.Core.Input;
using Elder.Core.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Elder.Core.Entities
{
	/// <summary>
	/// Camera controller for flight simulator mode
	/// </summary>
	public class FlightCameraController : ControllerBase
	{
		#region Variables
		/// <summary>
		/// The default movement speed.
		/// </summary>
		public const float DefaultMovementSpeed = 0.3f;

		/// <summary>
		/// The default rotation speed.
		/// </summary>
		public const float DefaultRotationSpeed = 0.05f;

		/// <summary>
		/// The default zoom speed.
		/// </summary>
		public const float DefaultZoomSpeed = 0.05f;

		/// <summary>
		/// playerIndex is used only for the bindings, while Update always reads PlayerIndex.One.
		/// </summary>
		private PlayerIndex playerIndex;
		private float movementSpeed;
		private float rotationSpeed;
		private float zoomSpeed;
		#endregion

		#region Properties
		/// <summary>
		/// Initializes a controller for the player's pad with the default speeds and binds its inputs.
		/// </summary>
		public FlightCameraController(PlayerIndex playerIndex)
		{
			this.playerIndex = playerIndex;
			movementSpeed = DefaultMovementSpeed;
			rotationSpeed = DefaultRotationSpeed;
			zoomSpeed = DefaultZoomSpeed;
			SetupBindings();
		}

		/// <summary>
		/// Gets the player index.
		/// </summary>
		/// <value>The player index.</value>
		public PlayerIndex PlayerIndex
		{
			get { return playerIndex; }
		}

		/// <summary>
		/// Gets or sets the movement speed.
		/// </summary>
		/// <value>The movement speed.</value>
		public float MovementSpeed
		{
			get { return movementSpeed; }
			set { movementSpeed = value; }
		}

		/// <summary>
		/// Gets or sets the rotation speed.
		/// </summary>
		/// <value>The rotation speed.</value>
		public float RotationSpeed
		{
			get { return rotationSpeed; }
			set { rotationSpeed = value; }
		}

		/// <summary>
		/// Gets or sets the zoom speed.
		/// </summary>
		/// <value>The zoom speed.</value>
		public float ZoomSpeed
		{
			get { return zoomSpeed; }
			set { zoomSpeed = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets up bindings to InputManager.
		/// </summary>
		protected virtual void SetupBindings()
		{
			// Keyboard Bindings
			InputManager.AutoAssign(playerIndex, "KeyboardUD", SignalType.Analog, GamePadSignal.ThumbStickLeftY);
			// KeyboardAWSD and KeyboardHL both map to the left stick X, so on a gamepad that stick
			// also drives roll; roll is ignored whenever yaw is nonzero.
			InputManager.AutoAssign(playerIndex, "KeyboardAWSD", SignalType.Analog, GamePadSignal.ThumbStickLeftX);
			InputManager.AutoAssign(playerIndex, "KeyboardZ", SignalType.Analog, GamePadSignal.TriggerLeft);
			InputManager.AutoAssign(playerIndex, "KeyboardX", SignalType.Analog, GamePadSignal.TriggerRight);
			InputManager.AutoAssign(playerIndex, "KeyboardIK", SignalType.Analog, GamePadSignal.ThumbStickRightY);
			InputManager.AutoAssign(playerIndex, "KeyboardIJKL", SignalType.Analog, GamePadSignal.ThumbStickRightX);
			InputManager.AutoAssign(playerIndex, "KeyboardHL", SignalType.Analog, GamePadSignal.ThumbStickLeftX);
		}

		/// <summary>
		/// Updates the controller.
		/// </summary>
		/// <param name="gameTime">The application's time elapsed since last call.</param>
		public override void Update(object owner, GameTime gameTime)
		{
			// Get elapsed time
			float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			// Attempt to cast out camera
			CameraEntity cameraEntity = owner as CameraEntity;

			// If the camera is null or of the wrong type, stop
			if (cameraEntity == null || cameraEntity.Type != CameraType.Free)
				return;

			// Use controls to update camera
			float dx = InputManager.GetState(PlayerIndex.One, "KeyboardAWSD") * time * rotationSpeed;
			// Each delta is input times elapsed milliseconds times speed, so turning rate is
			// frame-rate independent; for example an input of 1.0 over 16 ms at 0.05 gives 0.8 per
			// frame.
			float dy = InputManager.GetState(PlayerIndex.One, "KeyboardUD") * time * rotationSpeed;
			float roll = InputManager.GetState(PlayerIndex.One, "KeyboardHL") * time * rotationSpeed;
			// Yaw takes priority: while there is any horizontal input, pitch and roll are ignored
			// for this frame, so the three are never applied together.
			if (dx != 0.0f)
				cameraEntity.Rotate(dx, 0.0f, 0.0f);
			else
				cameraEntity.Rotate(0.0f, -dy, roll);

			// Attempt to move camera
			float moveForward = -InputManager.GetState(PlayerIndex.One, "KeyboardIK") * time * movementSpeed;
			// IK is negated so that pushing forward moves along Direction, while KeyboardIJKL
			// drives sideways motion along Right.
			float moveSideways = InputManager.GetState(PlayerIndex.One, "KeyboardIJKL") * time * movementSpeed;
			float moveUp = InputManager.GetState(PlayerIndex.One, "KeyboardX") * time * movementSpeed;
			float moveDown = InputManager.GetState(PlayerIndex.One, "KeyboardZ") * time * movementSpeed;

			// Vertical motion is the right trigger minus the left, so pressing both cancels out;
			// for example 1.0 and 0.4 leave 0.6 upward before scaling.
			Vector3 delta = new Vector3(moveSideways, moveUp - moveDown, moveForward);
			Vector3 mov = cameraEntity.Position;
			mov += cameraEntity.Right * delta.X;
			// Vertical movement uses world up rather than the camera's own up axis, so rising
			// stays level even when the camera is pitched or rolled.
			mov += Vector3.UnitY * delta.Y;
			mov += cameraEntity.Direction * delta.Z;
			cameraEntity.Position = mov;
		}
		#endregion
	}
}
