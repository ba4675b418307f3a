/*
 * Accumulates debug geometry as pairs of coloured vertices in one list and draws them all in a
 * single line-list call. The Add methods only append: a box becomes twelve edges, a sphere three
 * sixteen-segment circles, and a capsule two spheres plus a joining line. Draw renders and then
 * empties the list, so shapes must be added again every frame. Update only stores the view and
 * projection matrices.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Debugger
{
    /// <summary>
    /// Collects debug lines (boxes, spheres, capsules as line lists) during a frame and draws them
    /// with the camera set by Update.
    /// </summary>
    public class Debugger : IDebugger
    {
        /// <summary>
        /// Always holds an even count, because every AddLine appends exactly two vertices. Draw
        /// relies on that when it halves the count.
        /// </summary>
        private readonly List<VertexPositionColor> lines = new List<VertexPositionColor>();
        /// <summary>
        /// Created once for the VertexPositionColor layout and set on the device before each draw.
        /// Dispose releases it.
        /// </summary>
        private VertexDeclaration vertexDeclaration;

        public Debugger(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            vertexDeclaration = new VertexDeclaration(graphicsDevice, VertexPositionColor.VertexElements);
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public Matrix Projection { get; set; }

        public Matrix View { get; set; }

        public void AddBoundingBox(BoundingBox boundingBox, Color color)
        {
            AddBoundingBox(boundingBox.Min, boundingBox.Max, color);
        }

        public void AddBoundingBox(Vector3 min, Vector3 max, Color color)
        {
            // GetCorners returns eight points. With i running from 0 to 3, (i + 1) % 4 wraps 3
            // back to 0 so each face closes, and the third line joins corner i to its partner on
            // the other face.
            Vector3[] c = new BoundingBox(min, max).GetCorners();
            // The near face is corners 0-3, the far face 4-7.
            for (int i = 0; i < 4; i++)
            {
                AddLine(c[i], c[(i + 1) % 4], color);
                AddLine(c[i + 4], c[(i + 1) % 4 + 4], color);
                AddLine(c[i], c[i + 4], color);
            }
        }

        public void AddCapsule(Vector3 start, Vector3 end, float radius, Color color)
        {
            // Only the two end spheres and the axis are drawn; no lines join the sides of the
            // spheres.
            AddBoundingSphere(start, radius, color);
            AddBoundingSphere(end, radius, color);
            AddLine(start, end, color);
        }

        public void AddLine(Vector3 pointA, Vector3 pointB, Color color)
        {
            AddLine(pointA, color, pointB, color);
        }

        public void AddLine(Vector3 pointA, Color colorA, Vector3 pointB, Color colorB)
        {
            lines.Add(new VertexPositionColor(pointA, colorA));
            lines.Add(new VertexPositionColor(pointB, colorB));
        }

        public void AddBoundingSphere(BoundingSphere boundingSphere, Color color)
        {
            AddBoundingSphere(boundingSphere.Center, boundingSphere.Radius, color);
        }

        /// <summary>
        /// Adds three circles of sixteen segments, one around each axis.
        /// </summary>
        public void AddBoundingSphere(Vector3 position, float radius, Color color)
        {
            const int segments = 16;
            for (int i = 0; i < segments; i++)
            {
                // Angles a and b are consecutive steps of 2π/16, so each iteration draws one
                // segment of every circle. With radius 2 and i = 0, p is (2, 0) and q is about
                // (1.85, 0.77).
                float a = MathHelper.TwoPi * i / segments, b = MathHelper.TwoPi * (i + 1) / segments;
                Vector2 p = new Vector2((float)System.Math.Cos(a), (float)System.Math.Sin(a)) * radius;
                Vector2 q = new Vector2((float)System.Math.Cos(b), (float)System.Math.Sin(b)) * radius;
                // The same 2D point is laid into the XY, XZ and YZ planes, giving circles around
                // the Z, Y and X axes.
                AddLine(position + new Vector3(p.X, p.Y, 0f), position + new Vector3(q.X, q.Y, 0f), color);
                AddLine(position + new Vector3(p.X, 0f, p.Y), position + new Vector3(q.X, 0f, q.Y), color);
                AddLine(position + new Vector3(0f, p.X, p.Y), position + new Vector3(0f, q.X, q.Y), color);
            }
        }

        /// <summary>
        /// Draws the collected lines and clears them.
        /// </summary>
        public void Draw(Matrix world)
        {
            // Nothing is sent to the device for an empty list, but the clear below still runs.
            if (lines.Count > 0)
            {
                GraphicsDevice.VertexDeclaration = vertexDeclaration;
                // The primitive count is vertices / 2: the 24 vertices of one box draw 12 lines.
                GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, lines.ToArray(), 0, lines.Count / 2);
            }
            lines.Clear();
        }

        public void Update(Matrix view, Matrix projection)
        {
            View = view;
            Projection = projection;
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing.
            if (vertexDeclaration != null)
            {
                vertexDeclaration.Dispose();
                vertexDeclaration = null;
            }
            lines.Clear();
        }
    }
}
