using System;

using Microsoft.Xna.Framework;

using Elder.Core.Controllers;
using Elder.Core.Input;

namespace Elder.Core.Entities
{
    /// <summary>
    /// Provides a spectator camera controller.
    /// </summary>
    public class SpectatorCameraController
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
        Boolean     isStatic;

        /// <summary>
        /// Initializes a controller for the player's pad with the default speeds and binds its inputs.
        /// </summary>
        public SpectatorCameraController(PlayerIndex playerIndex)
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
        /// Gets or sets whether this instance stays in place and only rotates.
        /// </summary>
        public Boolean IsStatic
        {
            get { return isStatic; }
            set { isStatic = value; }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="gameTime">The game time.</param>
        public override void Update( Object owner, GameTime gameTime )
        {
            // Elapsed milliseconds scale every input, so motion stays the same per second at any
            // frame rate; a 16 ms frame with stick at 0.5 and rotation speed 0.05 turns by 0.4.
            Single        time   = ( Single ) gameTime.ElapsedGameTime.TotalMilliseconds;
            CameraEntity  camera = owner as CameraEntity;

            // Only a camera entity can be steered, so any other owner is ignored.
            if ( camera == null )
                return;

            // Fixed camera types keep their own placement and are left untouched.
            if ( camera.Type != CameraType.Free )
                return;

            // Reads player one no matter what playerIndex holds, while the bindings below use
            // playerIndex.
            Single  strafeFactor = InputManager.GetState( PlayerIndex.One, "MoveX" ) * time * rotationSpeed;

            Single heightFactor = InputManager.GetState( PlayerIndex.One, "MoveY" ) * time * rotationSpeed;

            // Both angles are negated so pushing the stick right or up turns the view that way.
            camera.Rotate( -strafeFactor, -heightFactor, 0.0f );

            Single  moveX   = 0.0f;
            Single  moveZ   = 0.0f;

            // A static controller still rotates but leaves the position unchanged, since both
            // offsets stay zero.
            if ( !isStatic )
            {
                // Stick Y is negated because InputManager reports a stick pushed up as negative, and
                // the move vector's Z runs along the camera's facing.
                moveZ = -InputManager.GetState( PlayerIndex.One, "TurnY" ) * time * movementSpeed;
                moveX = InputManager.GetState( PlayerIndex.One, "TurnX" ) * time * movementSpeed;
            }

            Vector3 target  = new Vector3( moveX, 0.0f, moveZ );
            Vector3 look    = camera.Position;
            Vector3 strafe  = camera.Right;
            Vector3 forward = camera.Direction;

            // The offset is applied along the camera's own right and facing axes, so forward
            // follows the view including its pitch.
            look = look + ( strafe * target.X ) + ( Vector3.UnitY * target.Y ) + ( forward * target.Z );
            camera.Position = look;
        }

        /// <summary>
        /// Sets up the input bindings required by this instance.
        /// </summary>
        protected virtual void SetupBindings()
        {
            // The left stick drives movement and the right stick rotation, despite the Turn and
            // Move names.
            InputManager.AutoAssign( playerIndex, "TurnY", SignalType.Analog, GamePadSignal.ThumbStickLeftY );

            InputManager.AutoAssign( playerIndex, "TurnX", SignalType.Analog, GamePadSignal.ThumbStickLeftX );

            InputManager.AutoAssign( playerIndex, "MoveY", SignalType.Analog, GamePadSignal.ThumbStickRightY );

            InputManager.AutoAssign( playerIndex, "MoveX", SignalType.Analog, GamePadSignal.ThumbStickRightX );
        }
    }
}
