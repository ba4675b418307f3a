using System;
using Elder.Core.Input;
using Elder.Core.Controllers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Elder.Core.Entities
{
	/// <summary>
	/// OrbitCameraController
	/// </summary>
	public class OrbitCameraController : ControllerBase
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
		/// This class is inactive unless the owner is a camera of type Orbit; Update returns early
		/// for any other owner.
		/// </summary>
		private PlayerIndex playerIndex;
		private float movementSpeed;
		private float rotationSpeed;
		private float zoomSpeed;

		/// <summary>
		/// Enables aero mode style controls
		/// </summary>
		private bool aeroModeControls = false;
		#endregion

		#region Properties
		/// <summary>
		/// Initializes a controller for the player's pad with the default speeds and binds its inputs.
		/// </summary>
		public OrbitCameraController(PlayerIndex playerIndex)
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
			InputManager.AutoAssign(playerIndex, "KeyboardAWSD", SignalType.Analog, GamePadSignal.ThumbStickLeftX);
			// Aero mode binds KeyboardUD and KeyboardIJKL instead of KeyboardIK, so the same flag
			// has to hold here and in Update or the inputs read will not have been assigned.
			if (aeroModeControls)
			{
				InputManager.AutoAssign(playerIndex, "KeyboardUD", SignalType.Analog, GamePadSignal.ThumbStickLeftY);
				InputManager.AutoAssign(playerIndex, "KeyboardIJKL", SignalType.Analog, GamePadSignal.ThumbStickRightX);
			}
			else
			{
				InputManager.AutoAssign(playerIndex, "KeyboardIK", SignalType.Analog, GamePadSignal.ThumbStickRightY);
			}
			InputManager.AutoAssign(playerIndex, "KeyboardX", SignalType.Analog, GamePadSignal.TriggerRight);
			InputManager.AutoAssign(playerIndex, "KeyboardZ", SignalType.Analog, GamePadSignal.TriggerLeft);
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
			if (cameraEntity == null || cameraEntity.Type != CameraType.Orbit)
				return;

			// Use controls to update camera
			float dy = InputManager.GetState(PlayerIndex.One, "KeyboardIK") * time * rotationSpeed;
			// Both turn deltas are scaled by elapsed milliseconds and rotationSpeed; zoomSpeed and
			// movementSpeed are never read here.
			float dx = InputManager.GetState(PlayerIndex.One, "KeyboardAWSD") * time * rotationSpeed;

			// Get z value
			float dz = 0.0f;
			// The third rotation component is only fed in aero mode; otherwise it stays zero and
			// the orbit has no roll.
			if (aeroModeControls)
			{
				dz = InputManager.GetState(PlayerIndex.One, "KeyboardUD") * time * rotationSpeed;
			}

			// Both turn deltas are negated before rotating, reversing the direction the stick or
			// keys would otherwise turn the camera around its target.
			cameraEntity.Rotate(-dx, -dy, dz);
		}
		#endregion
	}
}
