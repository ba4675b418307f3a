using System;
using System.Collections.Generic;
using Elder.Core.Entities;
using Elder.Core.Geometry;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.SceneGraph
{
    /// <summary>
    /// Construction of a <see cref="SceneNode"/>, its content events and the spreading of its owner.
    /// </summary>
    public partial class SceneNode
    {
        /// <summary>
        /// Occurs when the content is being loaded.
        /// </summary>
        private ContentEventHandler onLoadContent;

        /// <summary>
        /// Occurs when the content is being unloaded.
        /// </summary>
        private ContentEventHandler onUnloadContent;

        /// <summary>
        /// Initializes a node without owner and name, as CreateChild makes it.
        /// </summary>
        public SceneNode()
        {
            flags = NodeFlags.Default;
            children = new NodeCollection();
            entities = new List<EntityBase>();
            localTransform = Transform.Identity;
            worldTransform = Transform.Identity;
            initialTransform = Transform.Identity;
        }

        /// <summary>
        /// Initializes a node of the specified scene.
        /// </summary>
        public SceneNode(Scene owner, String name)
            : this()
        {
            this.owner = owner;
            this.name = name;
        }

        /// <summary>
        /// Sets the owner of this node and of all nodes below it.
        /// </summary>
        private void SetOwner(Scene value)
        {
            owner = value;
            for (int i = 0; i < children.Count; i++)
                children[i].SetOwner(value);
        }

        /// <summary>
        /// Represents the method that will handle a content event.
        /// </summary>
        public delegate void ContentEventHandler(SceneNode sender, ContentManager contentManager, ResourceContentManager resourceManager);
    }
}
