using System;

using Microsoft.Xna.Framework;

namespace Screens2
{
    /// <summary>
    /// The velocity of a moving body and the force gathered on it until the next step.
    /// </summary>
    internal class RigidBody
    {
        public Vector3 Velocity;
        public Vector3 Force;

        public void ApplyForce(Vector3 force)
        {
            Force += force;
        }
    }
}
