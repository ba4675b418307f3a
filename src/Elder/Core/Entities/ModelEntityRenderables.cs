using System.Collections;
using Elder.Core.Graphic;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Entities
{
    /// <summary>
    /// The render queue entries of a <see cref="ModelEntity"/>'s mesh parts.
    /// </summary>
    public partial class ModelEntity
    {
        /// <summary>
        /// Registers every mesh part of the model in the queue and keeps its entry by the part's
        /// hash code, as Draw looks it up.
        /// </summary>
        protected void RehashRenderables(RenderQueue queue)
        {
            renderables = new Hashtable();
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    renderables[meshPart.GetHashCode()] = queue.Add(mesh, meshPart);
        }
    }
}
