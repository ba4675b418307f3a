using System;
using System.Collections.Generic;
using Elder.Core.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// Holds the scene's drawable mesh parts; what the entities register each frame is drawn by
    /// Render and then cleared.
    /// </summary>
    public class RenderQueue : IDisposable
    {
        /// <summary>
        /// Lets an entity set its own values on the effect before its part is drawn.
        /// </summary>
        public delegate void EffectModifierCallback(Effect effect);

        private readonly Dictionary<ModelMeshPart, StaticMesh> meshes = new Dictionary<ModelMeshPart, StaticMesh>();
        private readonly List<Instance> frame = new List<Instance>();

        [NonSerialized]
        private bool isDisposed;

        /// <summary>
        /// The queue's entry for the mesh part (one per part, shared by the entities using it).
        /// </summary>
        public StaticMesh Add(ModelMesh mesh, ModelMeshPart meshPart)
        {
            StaticMesh entry;
            if (!meshes.TryGetValue(meshPart, out entry))
            {
                entry = new StaticMesh(this, mesh, meshPart);
                meshes.Add(meshPart, entry);
            }
            return entry;
        }

        /// <summary>
        /// Removes the mesh part's entry.
        /// </summary>
        public void Remove(ModelMeshPart meshPart)
        {
            meshes.Remove(meshPart);
        }

        /// <summary>
        /// Draws the frame's registrations and clears them.
        /// </summary>
        public void Render(RenderContext context)
        {
            Render(context, null, null, RenderStates.Default, false);
        }

        /// <summary>
        /// Draws the frame's registrations with the effect's technique under the render state,
        /// setting the effect's "World" to each part's world matrix when setWorld is true, then
        /// clears them.
        /// </summary>
        public void Render(RenderContext context, Effect effect, string technique, RenderStates states, bool setWorld)
        {
            GraphicsDevice device = context.GraphicDevice;
            context.SetRenderState(states, true);
            if (effect != null)
            {
                effect.CurrentTechnique = effect.Techniques[technique];
                effect.Begin();
            }
            for (int i = 0; i < frame.Count; i++)
            {
                Instance x = frame[i];
                if (effect != null)
                {
                    if (setWorld)
                        effect.Parameters["World"].SetValue(x.World);
                    if (x.Modifier != null)
                        x.Modifier(effect);
                    effect.CurrentTechnique.Passes[0].Begin();
                }
                x.Mesh.Draw(device);
                if (effect != null)
                    effect.CurrentTechnique.Passes[0].End();
            }
            if (effect != null)
                effect.End();
            context.SetRenderState(states, false);
            frame.Clear();
        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                meshes.Clear();
                frame.Clear();
                isDisposed = true;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// One registration of a frame.
        /// </summary>
        private struct Instance
        {
            public StaticMesh Mesh;
            public Matrix World;
            public EffectModifierCallback Modifier;
            public List<LightEntity> Lights;
        }

        /// <summary>
        /// A mesh part of a model in the queue.
        /// </summary>
        public class StaticMesh
        {
            private readonly RenderQueue queue;

            public StaticMesh(RenderQueue queue, ModelMesh mesh, ModelMeshPart meshPart)
            {
                this.queue = queue;
                Mesh = mesh;
                MeshPart = meshPart;
            }

            public ModelMesh Mesh { get; private set; }

            public ModelMeshPart MeshPart { get; private set; }

            /// <summary>
            /// Queues the part for this frame at the world matrix, lit by the lights.
            /// </summary>
            public void Register(Matrix world, EffectModifierCallback modifier, List<LightEntity> lights)
            {
                queue.frame.Add(new Instance { Mesh = this, World = world, Modifier = modifier, Lights = lights });
            }

            internal void Draw(GraphicsDevice device)
            {
                device.Vertices[0].SetSource(Mesh.VertexBuffer, MeshPart.StreamOffset, MeshPart.VertexStride);
                device.Indices = Mesh.IndexBuffer;
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, MeshPart.BaseVertex, 0, MeshPart.NumVertices, MeshPart.StartIndex, MeshPart.PrimitiveCount);
            }
        }
    }
}
