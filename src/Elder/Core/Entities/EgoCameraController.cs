using System;

using Microsoft.Xna.Framework;

using Elder.Core.Controllers;
using Elder.Core.Input;

namespace Elder.Core.Entities
{
    /// <summary>
    /// Provides an ego camera controller.
    /// </summary>
    public class EgoCameraController
        : ControllerBase
    {
        /// <summary>
        /// Defines the default movement speed.
        /// </summary>
        public const Single DefaultMovementSpeed = 0.3f;

        /// <summary>
        /// Defines the default rotation speed.
        /// </summary>
        public const Single DefaultRotationSpeed = 0.05f;

        /// <summary>
        /// Defines the default zoom speed.
        /// </summary>
        public const Single DefaultZoomSpeed = 0.05f;

        PlayerIndex playerIndex;
        Single      movementSpeed;
        Single      rotationSpeed;
        Single      zoomSpeed;

        /// <summary>
        /// Initializes a controller for the player's pad with the default speeds and binds its inputs.
        /// </summary>
        public EgoCameraController(PlayerIndex playerIndex)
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
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }

        /// <summary>
        /// Gets the movement speed of this instance.
        /// </summary>
        public Single MovementSpeed
        {
            get { return movementSpeed; }
            set { movementSpeed = value; }
        }

        /// <summary>
        /// Gets the rotation speed of this instance.
        /// </summary>
        public Single RotationSpeed
        {
            get { return rotationSpeed; }
            set { rotationSpeed = value; }
        }

        /// <summary>
        /// Gets the zoom speed of this instance.
        /// </summary>
        public Single ZoomSpeed
        {
            get { return zoomSpeed; }
            set { zoomSpeed = value; }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="gameTime">The game time.</param>
        public override void Update( Object owner, GameTime gameTime )
        {
            // Input is scaled by elapsed milliseconds, so a full stick over a 16 ms frame at
            // movement speed 0.3 moves 4.8 units.
            Single        time   = ( Single ) gameTime.ElapsedGameTime.TotalMilliseconds;
            CameraEntity  camera = owner as CameraEntity;

            // Owners that are not camera entities are ignored.
            if ( camera == null )
                return;

            // Only free cameras respond to this controller.
            if ( camera.Type != CameraType.Free )
                return;

            // Reads player one no matter what playerIndex holds, while the bindings below use
            // playerIndex.
            Single  strafeFactor = InputManager.GetState( PlayerIndex.One, "StrafeX" ) * time * rotationSpeed;

            Single pitchFactor = InputManager.GetState( PlayerIndex.One, "Pitch" ) * time * rotationSpeed;

            // Both angles are negated so right and up on the stick turn the view right and up.
            camera.Rotate( -strafeFactor, -pitchFactor, 0.0f );

            Single moveZ       = -InputManager.GetState( PlayerIndex.One, "MoveZ" ) * time * movementSpeed;
            Single moveX       = InputManager.GetState( PlayerIndex.One, "MoveX" ) * time * movementSpeed;
            // The left trigger raises the camera and the right trigger lowers it; both together
            // cancel out.
            Single rollFactor  = InputManager.GetState( PlayerIndex.One, "Roll" ) * time * movementSpeed;
            Single translation = InputManager.GetState( PlayerIndex.One, "StrafeZ" ) * time * movementSpeed;

            Vector3 target  = new Vector3( moveX, rollFactor - translation, moveZ );
            Vector3 look    = camera.Position;
            Vector3 strafe  = camera.Right;
            // Forward is rebuilt from world up and the right vector so it stays level, keeping
            // walking on the horizontal plane whatever the pitch. Normalizing assumes right is
            // never parallel to world up.
            Vector3 forward = Vector3.Normalize( Vector3.Cross( Vector3.UnitY, strafe ) );

            // Vertical travel always follows world up, not the camera's own up.
            look = look + ( strafe * target.X ) + ( Vector3.UnitY * target.Y ) + ( forward * target.Z );
            camera.Position = look;
        }

        /// <summary>
        /// Sets up the input bindings required by this instance.
        /// </summary>
        protected virtual void SetupBindings()
        {
            InputManager.AutoAssign( playerIndex, "MoveZ", SignalType.Analog, GamePadSignal.ThumbStickLeftY );

            InputManager.AutoAssign( playerIndex, "MoveX", SignalType.Analog, GamePadSignal.ThumbStickLeftX );

            InputManager.AutoAssign( playerIndex, "Roll", SignalType.Analog, GamePadSignal.TriggerLeft );

            InputManager.AutoAssign( playerIndex, "StrafeZ", SignalType.Analog, GamePadSignal.TriggerRight );

            InputManager.AutoAssign( playerIndex, "Pitch", SignalType.Analog, GamePadSignal.ThumbStickRightY );

            InputManager.AutoAssign( playerIndex, "StrafeX", SignalType.Analog, GamePadSignal.ThumbStickRightX );
        }
    }
}
