/*
 * Wraps a loaded model as a scene entity that keeps its own bounds and hands its mesh parts to a
 * render queue each frame. LoadContent loads the model by AssetName and builds a local box from
 * every part's vertices, placed by each part's bone, before calling RehashRenderables. Draw
 * rebuilds the bone matrices from Local * World and registers each part's renderables entry with
 * its bone matrix, the effect modifier and the lights. The world box is cached and rebuilt only
 * when localChanged is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Elder.Core.Graphic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Elder.Core.Entities
{
    public partial class ModelEntity : EntityBase, IShadowObject
    {
        protected string assetName;

        private Model model;
        public string AssetName
        {
            get { return assetName; }
            set { assetName = value; }
        }
        public Model Model { get { return model; } }

        protected Matrix[] boneTransforms;

        /// <summary>
        /// Keyed by each ModelMeshPart's GetHashCode; Draw casts every entry to
        /// RenderQueue.StaticMesh, so each part needs an entry before Draw runs.
        /// </summary>
        protected Hashtable renderables;

        private BoundingBox bounds;
        private BoundingBox worldBounds;

        private RenderQueue.EffectModifierCallback effectStateModifier;
        public event RenderQueue.EffectModifierCallback OnModifyEffect
        {
            add { effectStateModifier += value; }
            remove { effectStateModifier -= value; }
        }
        public override BoundingBox BoundingBox
        {
            get
            {
                if (localChanged)
                {
                    // The eight corners are moved by localTransform and a new axis-aligned box is
                    // fitted around them, so rotation grows the box: a 2x2x2 cube turned 45
                    // degrees about Y spans about 2.83 in X and Z.
                    Vector3[] points = new Vector3[8];
                    bounds.GetCorners(points);
                    Vector3.Transform(points, 0, ref localTransform, points, 0, 8);
                    worldBounds = BoundingBox.CreateFromPoints(points);
                    localChanged = false;
                }
                return worldBounds;
            }
            set
            {
                bounds = value;
                localChanged = true;
            }
        }
        public override BoundingSphere BoundingSphere
        {
            get { return BoundingSphere.CreateFromBoundingBox(BoundingBox); }
            // The stored box encloses the sphere, so reading the sphere back gives a larger one:
            // radius r returns as about 1.73r.
            set { BoundingBox = BoundingBox.CreateFromSphere(value); }
        }

        public override int TypeId { get { return this.GetType().Name.GetHashCode(); } }
        public override string TypeName { get { return this.GetType().Name; } }

        public override void Draw(RenderQueue queue, List<LightEntity> lights)
        {
            if (model == null)
                return;

            // Setting the root first makes CopyAbsoluteBoneTransformsTo fold the entity's
            // placement into every bone matrix.
            model.Root.Transform = Local * World;
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            for (int i = 0; i < model.Meshes.Count; i++)
                for (int j = 0; j < model.Meshes[i].MeshParts.Count; j++)
                    ((RenderQueue.StaticMesh)renderables[model.Meshes[i].MeshParts[j].GetHashCode()]).
                        Register(boneTransforms[model.Meshes[i].ParentBone.Index], effectStateModifier, lights);
        }

        public override void LoadContent(ContentManager contentManager, ResourceContentManager resourceManager, RenderQueue queue)
        {
            model = contentManager.Load<Model>(assetName);

            List<Vector3> vertices = new List<Vector3>();

            // An identity root keeps the bounds in model space; Draw overwrites this root before
            // rendering.
            model.Root.Transform = Matrix.Identity;

            boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix transform = boneTransforms[mesh.ParentBone.Index];
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    Vector3[] meshVertices = new Vector3[meshPart.NumVertices];
                    // The start is a byte offset: with stream offset 0, base vertex 10 and stride
                    // 32, reading begins at byte 320, and one Vector3 position is read per stride.
                    mesh.VertexBuffer.GetData(
                        meshPart.StreamOffset + (meshPart.BaseVertex * meshPart.VertexStride),
                        meshVertices,
                        0,
                        meshPart.NumVertices,
                        meshPart.VertexStride);

                    for (int k = 0; k < meshVertices.Length; k++)
                        Vector3.Transform(ref meshVertices[k], ref transform, out meshVertices[k]);
                    vertices.AddRange(meshVertices);
                }
            }
            bounds = BoundingBox.CreateFromPoints(vertices);

            RehashRenderables(queue);
        }
        public override void UnloadContent(RenderQueue queue)
        {
            if (model == null)
                return;

            // Removes each part from the queue and clears the table, so a later LoadContent fills
            // it again.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    queue.Remove(meshPart);
            renderables.Clear();
        }
        public override void Update(GameTime gameTime)
        {
        }

        // Caution - Overloadable
        protected override bool Disposing()
        {
            model = null;
            renderables = null;
            return base.Disposing();
        }
    }
}
