using System;

using Microsoft.Xna.Framework;

using Elder.Core.Controllers;

namespace Screens2
{
    /// <summary>
    /// The controller that moves a body: its gravity, which starts straight down, and the move it
    /// is given until the next step.
    /// </summary>
    internal class Mover : ControllerBase
    {
        public Vector3 Gravity = new Vector3(0f, -9.81f, 0f);
        public Vector3 Move;

        public void MoveBy(Vector3 offset)
        {
            Move += offset;
        }

        public void ApplyGravity(Vector3 gravity)
        {
            Gravity = gravity;
        }

        public override void Update(object owner, GameTime gameTime)
        {
        }
    }
}
