using System;

using Microsoft.Xna.Framework;

using Elder.Core.Controllers;
using Elder.Core.SceneGraph;

namespace Screens2
{
    /// <summary>
    /// The controller that moves a body: its gravity, which starts straight down, and the pushes
    /// it is given.
    /// </summary>
    internal class Mover : ControllerBase
    {
        /// <summary>
        /// The force of a full push of the arrow keys or the left thumb.
        /// </summary>
        public const float PushForce = 10f;

        public Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        private RigidBody body;

        public Mover(RigidBody body)
        {
            this.body = body;
        }

        /// <summary>
        /// Adds the velocity to the body's own.
        /// </summary>
        public void MoveBy(Vector3 velocity)
        {
            body.Velocity += velocity;
        }

        public void ApplyGravity(Vector3 gravity)
        {
            Gravity = gravity;
        }

        /// <summary>
        /// One step of the owner node: the push of the arrow keys or the left thumb along the
        /// world's forward and right, gravity and the gathered forces change the velocity (a body
        /// of mass 1), then the node moves by it.
        /// </summary>
        public override void Update(object owner, GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float forward = InputManager.GetState(PlayerIndex.One, "GuiUp") - InputManager.GetState(PlayerIndex.One, "GuiDown") + InputManager.GetState(PlayerIndex.One, "GuiThumbY");
            float right = InputManager.GetState(PlayerIndex.One, "GuiRight") - InputManager.GetState(PlayerIndex.One, "GuiLeft") + InputManager.GetState(PlayerIndex.One, "GuiThumbX");
            body.ApplyForce((Vector3.Forward * forward + Vector3.Right * right) * PushForce);
            body.ApplyForce(Gravity);
            body.Velocity += body.Force * dt;
            body.Force = Vector3.Zero;
            SceneNode node = (SceneNode)owner;
            node.LocalPosition += body.Velocity * dt;
        }
    }
}
