using System;

using Microsoft.Xna.Framework;

using Screens2;

namespace HiZenlafen.Physic
{
    /// <summary>
    /// A body moved by physics: its rigid body holds the velocity and forces, its controller moves
    /// it.
    /// </summary>
    class PhysicsEntity
    {
        private RigidBody body;
        private Mover controller;

        public PhysicsEntity(RigidBody body, Mover controller)
        {
            this.body = body;
            this.controller = controller;
        }

        public Mover Controller
        {
            get { return controller; }
        }

        public object GetBody()
        {
            return body;
        }

        public Vector3 GetVelocity()
        {
            return body.Velocity;
        }

        public void SetVelocity(Vector3 velocity)
        {
            body.Velocity = velocity;
        }
    }
}
