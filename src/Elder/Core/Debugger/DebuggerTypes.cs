/*
 * Declares debug drawing for the engine. An IDebugable object is handed an IDebugger and any extra
 * data, and adds colored boxes, capsules, lines and spheres to it. Update takes the view and
 * projection matrices, and Draw takes a world matrix. Since IDebugger is IDisposable, whoever owns
 * one must dispose it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Debugger
{
    public interface IDebugable
    {
        void Debug(IDebugger debugger, object data);
    }

    public interface IDebugger : IDisposable
    {
        GraphicsDevice GraphicsDevice { get; }

        Matrix Projection { get; set; }

        Matrix View { get; set; }

        void AddBoundingBox(BoundingBox boundingBox, Color color);

        void AddBoundingBox(Vector3 min, Vector3 max, Color color);

        void AddCapsule(Vector3 start, Vector3 end, float radius, Color color);

        void AddLine(Vector3 pointA, Vector3 pointB, Color color);

        /// <summary>
        /// Each endpoint gets its own color.
        /// </summary>
        void AddLine(Vector3 pointA, Color colorA, Vector3 pointB, Color colorB);

        void AddBoundingSphere(BoundingSphere boundingSphere, Color color);

        void AddBoundingSphere(Vector3 position, float radius, Color color);

        void Draw(Matrix world);

        void Update(Matrix view, Matrix projection);
    }
}
