using Elder.Core.Entities;
using Elder.Core.Graphic;
using Microsoft.Xna.Framework;

namespace Elder.Core.SceneGraph
{
    /// <summary>
    /// The scene's render query: what the camera sees goes into the render queue.
    /// </summary>
    public partial class Scene
    {
        /// <summary>
        /// Lets the entities of the visible nodes that the frustum touches put themselves into the
        /// queue, with the lights that affect them, and widens bounds by their boxes. Nested walks
        /// the whole tree below the root.
        /// </summary>
        public void Query(ref BoundingFrustum frustum, RenderQueue queue, QueryFlags flags, ref BoundingBox bounds)
        {
            this.Query(this.rootNode, ref frustum, queue, flags, ref bounds);
        }

        private void Query(SceneNode node, ref BoundingFrustum frustum, RenderQueue queue, QueryFlags flags, ref BoundingBox bounds)
        {
            if (!node.IsVisible)
                return;

            if (node.EntityCount > 0)
            {
                BoundingBox box = node.WorldBoundingBox;
                if (!this.UseCulling || frustum.Intersects(box))
                {
                    var lights = node.AffectingLights;
                    for (int i = 0; i < node.EntityCount; i++)
                        node.Entities[i].Draw(queue, lights);
                    bounds = BoundingBox.CreateMerged(bounds, box);
                }
            }

            if ((flags & QueryFlags.Nested) != 0)
                for (int i = 0; i < node.ChildCount; i++)
                    this.Query(node.Children[i], ref frustum, queue, flags, ref bounds);
        }
    }
}
