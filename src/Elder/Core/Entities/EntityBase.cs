using System;
using System.Collections.Generic;
using Elder.Core.Controllers;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Entities
{
    /// <summary>
    /// Base of everything that sits on a <see cref="SceneNode"/>: models, lights, cameras.
    /// </summary>
    public abstract class EntityBase : Controllable, IDisposable
    {
        /// <summary>
        /// The placement of the entity relative to its node.
        /// </summary>
        protected Matrix localTransform = Matrix.Identity;

        /// <summary>
        /// Set when the local placement or the bounds change.
        /// </summary>
        protected bool localChanged = true;

        private BoundingBox boundingBox;

        [NonSerialized]
        private bool isDisposed;

        /// <summary>
        /// Gets or sets the placement of the entity relative to its node.
        /// </summary>
        public Matrix Local
        {
            get { return localTransform; }
            set
            {
                localTransform = value;
                localChanged = true;
            }
        }

        /// <summary>
        /// Gets the world matrix of the node the entity sits on (identity when it sits on none).
        /// </summary>
        public Matrix World
        {
            get { return Node != null ? Node.World : Matrix.Identity; }
        }

        /// <summary>
        /// Gets the node the entity sits on; SceneNode.AddEntity sets it.
        /// </summary>
        public SceneNode Node { get; internal set; }

        /// <summary>
        /// Gets or sets the user-defined data of the entity.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the bounds in the node's space.
        /// </summary>
        public virtual BoundingBox BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

        public virtual BoundingSphere BoundingSphere
        {
            get { return BoundingSphere.CreateFromBoundingBox(BoundingBox); }
            set { BoundingBox = BoundingBox.CreateFromSphere(value); }
        }

        public virtual int TypeId { get { return GetType().Name.GetHashCode(); } }

        public virtual string TypeName { get { return GetType().Name; } }

        /// <summary>
        /// Puts what the entity draws this frame into the queue.
        /// </summary>
        public virtual void Draw(RenderQueue queue, List<LightEntity> lights)
        {
        }

        public virtual void LoadContent(ContentManager contentManager, ResourceContentManager resourceManager, RenderQueue queue)
        {
        }

        public virtual void UnloadContent(RenderQueue queue)
        {
        }

        /// <summary>
        /// Runs the entity's controllers.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            UpdateControllers(this, gameTime);
        }

        public void Dispose()
        {
            if (!isDisposed)
                isDisposed = Disposing();
            GC.SuppressFinalize(this);
        }

        protected virtual bool Disposing()
        {
            return true;
        }
    }
}
