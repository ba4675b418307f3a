using System;
using System.Collections.Generic;
using Elder.Core.Audio;
using Elder.Core.Controllers;
using Elder.Core.Debugger;
using Elder.Core.Entities;
using Elder.Core.Geometry;
using Elder.Core.Helper;
using Elder.Core.Exceptions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.SceneGraph
{
    /// <summary>
    /// Represents a controllable node in a <see cref="Scene"/> graph that can be associated with an object.
    /// </summary>
    public partial class SceneNode : Controllable, IAudioEmitter, IDisposable, IDebugable
    {
        #region Properties

        #region Document Properties

        /// <summary>
        /// The property key associated with an <see cref="Objects.Asset"/> file.
        /// </summary>
        public const String PROP_ASSET = "asset";

        /// <summary>
        /// The property key associated with the <see cref="EntityBase.Duration"/> property of an assigned <see cref="Entities.AnimationEntity"/> entity.
        /// </summary>
        public const String PROP_DURATION = "duration";

        /// <summary>
        /// The property key associated with the <see cref="EntityBase.Interval"/> property of an assigned <see cref="Entities.AnimationEntity"/> entity.
        /// </summary>
        public const String PROP_INTERVAL = "interval";

        /// <summary>
        /// The property key associated with the <see cref="Entities.ImposterEntity.ImpostorDistance"/> property.
        /// </summary>
        public const String PROP_DISTANCE = "distance";

        /// <summary>
        /// The property key associated with the <see cref="Transform.Position"/> property.
        /// </summary>
        public const String PROP_POSITION = "position";

        /// <summary>
        /// The property key associated with the <see cref="Transform.Orientation"/> property.
        /// </summary>
        public const String PROP_ORIENTATION = "orientation";

        /// <summary>
        /// The property key associated with the <see cref="Transform.Scale"/> property.
        /// </summary>
        public const String PROP_SCALE = "scale";

        /// <summary>
        /// The property key assoicated with the <see cref="Flags"/> property.
        /// </summary>
        public const String PROP_FLAGS = "flags";

        /// <summary>
        /// The property key associated with the <see cref="TypeName"/> property.
        /// </summary>
        public const String PROP_TYPE = "type";

        /// <summary>
        /// The property key associated with the <see cref="Name"/> property.
        /// </summary>
        public const String PROP_NAME = "name";

        #endregion

        #region Fields

        /// <summary>
        /// The scene that owns this node, and that node's parent.
        /// </summary>
        private Scene owner;

        /// <summary>
        /// The name of the node.
        /// </summary>
        private String name;

        /// <summary>
        /// The properties of this instance.
        /// </summary>
        protected NodeFlags flags;

        /// <summary>
        /// The parent of this node.
        /// </summary>
        private SceneNode parent;

        /// <summary>
        /// The children nodes of this node.
        /// </summary>
        private NodeCollection children;

        /// <summary>
        /// The initial (local) transformation retrieved upon creation of this node.
        /// </summary>
        private Transform initialTransform;

        /// <summary>
        /// The matrix for this node in local space.
        /// </summary>
        private Matrix localMatrix;

        /// <summary>
        /// The bounding box for this node in local space.
        /// </summary>
        private BoundingBox localBoundingBox;

        /// <summary>
        /// The transformation for this node in local space.
        /// </summary>
        private Transform localTransform;

        /// <summary>
        /// The matrix for this node in world space.
        /// </summary>
        private Matrix worldMatrix;

        /// <summary>
        /// The matrix for this node in world space that is passed along to child nodes irrespective of their flags.
        /// </summary>
        private Matrix worldForceMatrix;

        /// <summary>
        /// The bounding box for this node in world space.
        /// </summary>
        private BoundingBox worldBoundingBox;

        /// <summary>
        /// The transformation for this node in world space.
        /// </summary>
        private Transform worldTransform;

        /// <summary>
        /// Collection of lights that affect this node and attached entities.
        /// </summary>
        private List<LightEntity> affectingLights;

        /// <summary>
        /// The frame that last updated the affecting lights.
        /// </summary>
        private int affectingLightsFrame;

        /// <summary>
        /// The elevation, above the ground, that the node should reside.
        /// </summary>
        private float groundOffset;

        /// <summary>
        /// The entities attached to this node.
        /// </summary>
        private List<EntityBase> entities;

        /// <summary>
        /// Occurs when the activation state changes.
        /// </summary>
        private StateEventHandler onActivate;

        /// <summary>
        /// Occurs when a child node is being added.
        /// </summary>
        private HierarchyEventHandler onAddChild;

        /// <summary>
        /// Occurs when the enabled state changes.
        /// </summary>
        private StateEventHandler onEnable;

        /// <summary>
        /// Occurs when the initialization routine is being called.
        /// </summary>
        private InitializeEventHandler onInitialize;

        /// <summary>
        /// Occurs when the instance is being translated.
        /// </summary>
        private TransformEventHandler onMove;

        /// <summary>
        /// Occurs when a child node is being removed.
        /// </summary>
        private HierarchyEventHandler onRemoveChild;

        /// <summary>
        /// Occurs when the instance is being rotated.
        /// </summary>
        private TransformEventHandler onRotate;

        /// <summary>
        /// Occurs when the instance is being scaled.
        /// </summary>
        private TransformEventHandler onScale;

        /// <summary>
        /// Occurs when the selection state changes.
        /// </summary>
        private StateEventHandler onSelect;

        /// <summary>
        /// Occurs when the visibility state changes.
        /// </summary>
        private StateEventHandler onShow;

        /// <summary>
        /// Occurs when the instance is being transformed.
        /// </summary>
        private TransformEventHandler onTransform;

        /// <summary>
        /// The user-defined data associated with this node.
        /// </summary>
        private object tag;

        /// <summary>
        /// The user-defined handle associated with this node.
        /// </summary>
        private object handle;

        /// <summary>
        /// Whether the instance has been disposed.
        /// </summary>
        [NonSerialized]
        private bool isDisposed;

        #endregion

        /// <summary>
        /// Gets the collection of lights that affect this node and attached entities in world space.
        /// </summary>
        /// <remarks>
        /// The collection of lights is only updated at every N frame, where N denotes the value of the <see cref="Scene.LightRefreshRate"/> property of the <see cref="Owner"/>.
        /// </remarks>
        public List<LightEntity> AffectingLights
        {
            // This may requery lights from the owner, and it needs Owner to be set.
            get
            {
                EnsureLightRefresh();

                return affectingLights;
            }
        }

        /// <summary>
        /// Gets the collection of child nodes assigned.
        /// </summary>
        public NodeCollection Children =>
            children;

        /// <summary>
        /// Gets the amount of child nodes directly associated to this instance.
        /// </summary>
        public int ChildCount =>
            children.Count;

        /// <summary>
        /// Gets or sets the orientation of the model with respect to the direction the node is pointing.
        /// </summary>
        public Vector3 Direction
        {
            // Forward is taken through the full world matrix, so a scaled node returns a non-unit
            // vector.
            get => Vector3.TransformNormal(Vector3.Forward, World);
            set => LookAt(value);
        }

        /// <summary>
        /// Gets or sets the flags of this instance.
        /// </summary>
        /// <remarks>
        /// Flags are primarily used in the register/deregister methods, which are only processed at a particular scene transition point.<para/>
        /// As a result, any deviation in the flags may not immediately take effect when manipulated manually, unless otherwise specified.<para/>
        /// These flags also determine further handling on the instance within the scene.
        /// </remarks>
        public NodeFlags Flags
        {
            get => flags;
            set => flags = value;
        }

        /// <summary>
        /// Gets or sets whether to calculate the transformation without taking parent matrices into account.
        /// </summary>
        public bool ForceWorldMatrix
        {
            get => (flags & NodeFlags.ForceWorldMatrix) != 0;
            set
            {
                // The check-then-set pattern keeps other flag bits intact and makes repeated sets
                // no-ops.
                if (value && !ForceWorldMatrix)
                    flags |= NodeFlags.ForceWorldMatrix;
                else if (!value && ForceWorldMatrix)
                    flags &= ~NodeFlags.ForceWorldMatrix;
            }
        }

        /// <summary>
        /// Gets the full name of the instance.
        /// </summary>
        public String FullName =>
            parent != null ? (parent.FullName + "." + name) : name;

        /// <summary>
        /// Gets or sets the elevation, above the ground, the node should reside when the scene has snapping enabled.
        /// </summary>
        public float GroundOffset
        {
            get => groundOffset;
            set => groundOffset = value;
        }

        /// <summary>
        /// Gets or sets the entities attached to this instance.
        /// </summary>
        public List<EntityBase> Entities
        {
            get => entities;
            set => entities = value;
        }

        /// <summary>
        /// Gets the number of entities attached to this instance.
        /// </summary>
        public int EntityCount =>
            entities.Count;

        /// <summary>
        /// Gets or sets whether to use the scale for this instance.
        /// </summary>
        public bool InheritScale
        {
            get => (flags & NodeFlags.InheritScale) != 0;
            set
            {
                if (value && !InheritScale)
                    flags |= NodeFlags.InheritScale;
                else if (!value && InheritScale)
                    flags &= ~NodeFlags.InheritScale;
            }
        }

        /// <summary>
        /// Gets or sets whether this instance is active.
        /// </summary>
        /// <remarks>
        /// When an activation state changes, the <see cref="OnActivate"/> event is raised.<para/>
        /// Activation excludes the enabled and visibility states of the node.
        /// </remarks>
        public bool IsActive
        {
            get => (flags & NodeFlags.IsActive) != 0;
            set
            {
                // The event fires only on an actual change, so setting the same value twice raises
                // nothing.
                if (value && !IsActive)
                    flags |= NodeFlags.IsActive;
                else if (!value && IsActive)
                    flags &= ~NodeFlags.IsActive;
                else
                    return;

                OnActivateInvoke(value);
            }
        }

        /// <summary>
        /// Gets or sets whether this instance is enabled within the scene.
        /// </summary>
        /// <remarks>
        /// When the enabled state changes, the <see cref="OnEnable"/> event is raised.<para/>
        /// Enable excludes the activation and visibility states of the node.
        /// </remarks>
        public bool IsEnabled
        {
            get => (flags & NodeFlags.IsEnabled) != 0;
            set
            {
                if (value && !IsEnabled)
                    flags |= NodeFlags.IsEnabled;
                else if (!value && IsEnabled)
                    flags &= ~NodeFlags.IsEnabled;
                else
                    return;

                OnEnableInvoke(value);
            }
        }

        /// <summary>
        /// Gets whether this instance is the root node.
        /// </summary>
        public bool IsRoot =>
            parent == null;

        /// <summary>
        /// Gets or sets whether the instance can be selected.
        /// </summary>
        public bool IsSelectable
        {
            get => (flags & NodeFlags.IsSelectable) != 0;
            set
            {
                if (value && !IsSelectable)
                    flags |= NodeFlags.IsSelectable;
                else if (!value && IsSelectable)
                    flags &= ~NodeFlags.IsSelectable;
            }
        }

        /// <summary>
        /// Gets or sets whether this instance is selected within the scene.
        /// </summary>
        /// <remarks>
        /// When the selection state changes, the <see cref="OnSelect"/> event is raised.<para/>
        /// Selection state excludes all but the visibility state of the node.
        /// </remarks>
        public bool IsSelected
        {
            get => (flags & NodeFlags.IsSelected) != 0;
            set
            {
                if (value && !IsSelected)
                    flags |= NodeFlags.IsSelected;
                else if (!value && IsSelected)
                    flags &= ~NodeFlags.IsSelected;
                else
                    return;

                OnSelectInvoke(value);
            }
        }

        /// <summary>
        /// Gets or sets whether this instance is visible within the scene.
        /// </summary>
        /// <remarks>
        /// When the visibility state changes, the <see cref="OnShow"/> event is raised.<para/>
        /// Visibility excludes the enabled and activation states of the node.
        /// </remarks>
        public bool IsVisible
        {
            get => (flags & NodeFlags.IsVisible) != 0;
            set
            {
                if (value && !IsVisible)
                    flags |= NodeFlags.IsVisible;
                else if (!value && IsVisible)
                    flags &= ~NodeFlags.IsVisible;
                else
                    return;

                OnShowInvoke(value);
            }
        }

        /// <summary>
        /// Gets or sets whether the instance will tilt itself, on yaw rotate, to the assumed heightmap surface.
        /// </summary>
        public bool IsYawAxisFixed
        {
            get => (flags & NodeFlags.IsYawAxisFixed) != 0;
            set
            {
                if (value && !IsYawAxisFixed)
                    flags |= NodeFlags.IsYawAxisFixed;
                else if (!value && IsYawAxisFixed)
                    flags &= ~NodeFlags.IsYawAxisFixed;
            }
        }

        /// <summary>
        /// Gets or sets the matrix for this instance defined by the local axis.
        /// </summary>
        public Matrix Local
        {
            get
            {
                // Ensure the local matrix is up to date
                EnsureTransformationUpdate();

                return localMatrix;
            }
            set
            {
                // Decompose it to local transformation
                value.Decompose(out localTransform.Scale, out localTransform.Orientation, out localTransform.Position);

                // Request whole matrix update
                InvalidateTransformation();
            }
        }

        /// <summary>
        /// Gets or sets the translation of this instance defined by the local axis.
        /// </summary>
        public Vector3 LocalPosition
        {
            get => localTransform.Position;
            set
            {
                // Modify the local translation directly for faster update
                localTransform.Position = value;

                // Invalidate the whole matrix update
                InvalidateTransformation();

                // Raise corresponding events
                OnMoveInvoke();
            }
        }

        /// <summary>
        /// Gets or sets the rotation of this instance defined by the local axis.
        /// </summary>
        public Quaternion LocalOrientation
        {
            get => localTransform.Orientation;
            set
            {
                // Modify the local rotation directly for faster update
                localTransform.Orientation = value;

                // Invalidate the whole matrix update
                InvalidateTransformation();

                // Raise corresponding events
                OnRotateInvoke();
            }
        }

        /// <summary>
        /// Gets or sets the scale of this instance defined by the local axis.
        /// </summary>
        public Vector3 LocalScale
        {
            get => localTransform.Scale;
            set
            {
                // Modify the local scale directly for faster update
                localTransform.Scale = value;

                // Invalidate the whole matrix update
                InvalidateTransformation();

                // Raise corresponding events
                OnScaleInvoke();
            }
        }

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal Transform GetLocalTransform() {
		return localTransform;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal void SetLocalTransform( Transform value ) {
		// Every local change must pass through here or InvalidateTransformation, or the world
		// values stay stale.
		localTransform = value;
		InvalidateTransformation();
	}

        /// <summary>
        /// Gets or sets the bounding box in local space.
        /// </summary>
        public BoundingBox LocalBoundingBox
        {
            get => localBoundingBox;
            set
            {
                // Only this node's box is flagged. Ancestors are not told.
                localBoundingBox = value;
                InvalidateBoundingBox();
            }
        }

        /// <summary>
        /// Gets or sets the name of this instance.
        /// </summary>
        public String Name
        {
            get => name;
            internal set => name = value;
        }

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal bool GetNeedsBoundingBoxUpdate() {
		return (flags & NodeFlags.NeedsBoundingBoxUpdate) != 0;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal void SetNeedsBoundingBoxUpdate( bool value ) {
		// Other flag bits are left untouched.
		if( value && !GetNeedsBoundingBoxUpdate() )
			flags |= NodeFlags.NeedsBoundingBoxUpdate;
		else if( !value && GetNeedsBoundingBoxUpdate() )
			flags &= ~NodeFlags.NeedsBoundingBoxUpdate;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal bool GetNeedsChildUpdate() {
		return (flags & NodeFlags.NeedsChildUpdate) != 0;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal void SetNeedsChildUpdate( bool value ) {
		if( value && !GetNeedsChildUpdate() )
			flags |= NodeFlags.NeedsChildUpdate;
		else if( !value && GetNeedsChildUpdate() )
			flags &= ~NodeFlags.NeedsChildUpdate;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal bool GetNeedsTransformUpdate() {
		return (flags & NodeFlags.NeedsTransformUpdate) != 0;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal void SetNeedsTransformUpdate( bool value ) {
		if( value && !GetNeedsTransformUpdate() )
			flags |= NodeFlags.NeedsTransformUpdate;
		else if( !value && GetNeedsTransformUpdate() )
			flags &= ~NodeFlags.NeedsTransformUpdate;
	}

        /// <summary>
        /// Gets or sets the scene to which this node belongs to.
        /// </summary>
        public Scene Owner
        {
            get => owner;
            internal set => owner = value;
        }

        /// <summary>
        /// Gets or sets the parent node of this instance.
        /// </summary>
        public SceneNode Parent
        {
            get => parent;
            set
            {
                if (value != null)
                    value.AddChild(this);
                else
                    RemoveFromParent();
            }
        }

        /// <summary>
        /// Gets the node type index.
        /// </summary>
        public virtual int TypeId =>
            GetType().Name.GetHashCode();

        /// <summary>
        /// Gets the node type name.
        /// </summary>
        public virtual string TypeName =>
            GetType().Name;

        /// <summary>
        /// Gets or sets whether to use the entity bounding box for bounding box calculation and culling.
        /// </summary>
        public bool UseEntityBoundingBox
        {
            get => (flags & NodeFlags.UseEntityBoundingBox) != 0;
            set
            {
                if (value && !UseEntityBoundingBox)
                    flags |= NodeFlags.UseEntityBoundingBox;
                else if (!value && UseEntityBoundingBox)
                    flags &= ~NodeFlags.UseEntityBoundingBox;
            }
        }

        /// <summary>
        /// Gets or sets the matrix for this instance defined by the world axis.
        /// </summary>
        public Matrix World
        {
            get
            {
                // A forced node returns its forced matrix without refreshing.
                if (ForceWorldMatrix)
                    return worldForceMatrix;

                // Ensure the world matrix is up to date
                EnsureTransformationUpdate();

                return worldMatrix;
            }
            set
            {
                // Position is applied before scale and orientation while the parent's state is
                // unchanged, so each setter converts independently against the same parent.
                Vector3 scale, position;
                Quaternion orientation;

                // Decompose it to world transformation
                value.Decompose(out scale, out orientation, out position);

                // Update all local components through world components
                WorldPosition = position;
                WorldScale = scale;
                WorldOrientation = orientation;

                // Request whole matrix update
                InvalidateTransformation();
            }
        }

        /// <summary>
        /// Gets or sets the matrix for this instance defined by the world axis.
        /// </summary>
        public Matrix WorldForced
        {
            get => worldForceMatrix;
            set
            {
                // Simply pass on the new updated matrix
                worldForceMatrix = value;

                // Children are pushed immediately with force, so they see the new matrix without
                // waiting for a lazy read.
                OnTransformInvoke();

                // Process whole chain down immediately
                for (int i = 0; i < children.Count; i++)
                    children[i].RefreshMatrix(true);

                // Set updated flags since the world matrix is set manually
                SetNeedsChildUpdate(false);
                // The world box must be rebuilt from the new forced matrix.
                SetNeedsBoundingBoxUpdate(true);
                SetNeedsTransformUpdate(false);
            }
        }

        /// <summary>
        /// Gets or sets the transformation of this instance defined by the world axis.
        /// </summary>
        public Vector3 WorldPosition
        {
            get
            {
                // Ensure the world matrix is up to date
                EnsureTransformationUpdate();

                return GetWorldTransform().Position;
            }
            // The world position is turned into parent-local space by removing the parent's
            // translation, then its world scale (when inherited), then its rotation, the reverse of
            // RefreshMatrix. A zero scale component yields infinity.
            set
            {
                // Undo world transform
                if (parent != null)
                    value = Vector3.Transform(Vector3.Divide(value - parent.WorldPosition, InheritScale ? parent.WorldScale : Vector3.One), Quaternion.Inverse(parent.WorldOrientation));

                localTransform.Position = value;

                InvalidateTransformation();
            }
        }

        /// <summary>
        /// Gets or sets the rotation of this instance defined by the world axis.
        /// </summary>
        public Quaternion WorldOrientation
        {
            get
            {
                // Ensure the world matrix is up to date
                EnsureTransformationUpdate();

                return GetWorldTransform().Orientation;
            }
            // For a root node the world orientation is also written directly, so it reads back
            // correctly even before the refresh runs.
            set
            {
                // Undo world rotation
                if (parent == null)
                {
                    localTransform.Orientation = value;
                    worldTransform.Orientation = value;
                }
                else
                    localTransform.Orientation = Quaternion.Inverse(parent.WorldOrientation) * value;

                InvalidateTransformation();
            }
        }

        /// <summary>
        /// Gets or sets the scale of this instance defined by the world axis.
        /// </summary>
        public Vector3 WorldScale
        {
            get
            {
                // Ensure the world matrix is up to date
                EnsureTransformationUpdate();

                return GetWorldTransform().Scale;
            }
            // The divisor is the parent's world scale, which a node not inheriting scale ignores.
            set
            {
                // Undo world scale
                if (parent != null && InheritScale)
                    value = Vector3.Divide(value, parent.WorldScale);

                localTransform.Scale = value;

                InvalidateTransformation();
            }
        }

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal Transform GetWorldTransform() {
		// Ensure the world matrix is up to date
		EnsureTransformationUpdate();

		return worldTransform;
	}

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        internal void SetWorldTransform( Transform value ) {
		// World transform is derived only. Assigning it throws.
		throw new Exception( "Not supported!" );
	}

        /// <summary>
        /// Gets the bounding box in world space.
        /// </summary>
        public BoundingBox WorldBoundingBox
        {
            get
            {
                EnsureBoundingBoxUpdate();

                return worldBoundingBox;
            }
            // The world box is derived only. Assigning it throws.
            internal set => throw new Exception("Not supported!");
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the activation state changed.
        /// </summary>
        public event StateEventHandler OnActivate
        {
            add => onActivate = (StateEventHandler)Delegate.Combine(onActivate, value);

            remove => onActivate = (StateEventHandler)Delegate.Remove(onActivate, value);
        }

        /// <summary>
        /// Notifies listeners that the activation state has changed.
        /// </summary>
        protected virtual void OnActivateInvoke(bool state)
        {
            if (onActivate != null)
                onActivate(this, state);
        }

        /// <summary>
        /// Occurs when a child node is being added.
        /// </summary>
        public event HierarchyEventHandler OnAddChild
        {
            add => onAddChild = (HierarchyEventHandler)Delegate.Combine(onAddChild, value);

            remove => onAddChild = (HierarchyEventHandler)Delegate.Remove(onAddChild, value);
        }

        /// <summary>
        /// Notifies listeners that a child node is being added.
        /// </summary>
        protected virtual void OnAddChildInvoke(SceneNode node)
        {
            if (onAddChild != null)
                onAddChild(this, node);
        }

        /// <summary>
        /// Occurs when the enabled state changed.
        /// </summary>
        public event StateEventHandler OnEnable
        {
            add => onEnable = (StateEventHandler)Delegate.Combine(onEnable, value);

            remove => onEnable = (StateEventHandler)Delegate.Remove(onEnable, value);
        }

        /// <summary>
        /// Notifies listeners that the enabled state has changed.
        /// </summary>
        protected virtual void OnEnableInvoke(bool state)
        {
            if (onEnable != null)
                onEnable(this, state);
        }

        /// <summary>
        /// Occurs when the instance is being initialized.
        /// </summary>
        public event InitializeEventHandler OnInitialize
        {
            add => onInitialize = (InitializeEventHandler)Delegate.Combine(onInitialize, value);

            remove => onInitialize = (InitializeEventHandler)Delegate.Remove(onInitialize, value);
        }

        /// <summary>
        /// Notifies listeners that the initialization routine is being called.
        /// </summary>
        protected virtual void OnInitializeInvoke(params String[] arguments)
        {
            if (onInitialize != null)
                onInitialize(this, arguments);
        }

        /// <summary>
        /// Occurs when the entire system needs to load their associated content.
        /// </summary>
        public event ContentEventHandler OnLoadContent
        {
            add => onLoadContent = (ContentEventHandler)Delegate.Combine(onLoadContent, value);

            remove => onLoadContent = (ContentEventHandler)Delegate.Remove(onLoadContent, value);
        }

        /// <summary>
        /// Notifies listeners that the entire system needs to load their associated content.
        /// </summary>
        protected virtual void OnLoadContentInvoke(ContentManager contentManager, ResourceContentManager resourceManager)
        {
            if (onLoadContent != null)
                onLoadContent(this, contentManager, resourceManager);
        }

        /// <summary>
        /// Occurs when the instance is being translated.
        /// </summary>
        public event TransformEventHandler OnMove
        {
            add => onMove = (TransformEventHandler)Delegate.Combine(onMove, value);

            remove => onMove = (TransformEventHandler)Delegate.Remove(onMove, value);
        }

        /// <summary>
        /// Notifies listeners that the instance has been translated.
        /// </summary>
        protected virtual void OnMoveInvoke()
        {
            if (onMove != null)
                onMove(this);
        }

        /// <summary>
        /// Occurs when a child node is being removed.
        /// </summary>
        public event HierarchyEventHandler OnRemoveChild
        {
            add => onRemoveChild = (HierarchyEventHandler)Delegate.Combine(onRemoveChild, value);

            remove => onRemoveChild = (HierarchyEventHandler)Delegate.Remove(onRemoveChild, value);
        }

        /// <summary>
        /// Notifies listeners that a child node is being removed.
        /// </summary>
        protected virtual void OnRemoveChildInvoke(SceneNode node)
        {
            if (onRemoveChild != null)
                onRemoveChild(this, node);
        }

        /// <summary>
        /// Occurs when the instance is being rotated.
        /// </summary>
        public event TransformEventHandler OnRotate
        {
            add => onRotate = (TransformEventHandler)Delegate.Combine(onRotate, value);

            remove => onRotate = (TransformEventHandler)Delegate.Remove(onRotate, value);
        }

        /// <summary>
        /// Notifies listeners that the instance has been rotated.
        /// </summary>
        protected virtual void OnRotateInvoke()
        {
            if (onRotate != null)
                onRotate(this);
        }

        /// <summary>
        /// Occurs when the instance is being scaled.
        /// </summary>
        public event TransformEventHandler OnScale
        {
            add => onScale = (TransformEventHandler)Delegate.Combine(onScale, value);

            remove => onScale = (TransformEventHandler)Delegate.Remove(onScale, value);
        }

        /// <summary>
        /// Notifies listeners that the instance has been scaled.
        /// </summary>
        protected virtual void OnScaleInvoke()
        {
            if (onScale != null)
                onScale(this);
        }

        /// <summary>
        /// Occurs when the selection state has changed.
        /// </summary>
        public event StateEventHandler OnSelect
        {
            add => onSelect = (StateEventHandler)Delegate.Combine(onSelect, value);

            remove => onSelect = (StateEventHandler)Delegate.Remove(onSelect, value);
        }

        /// <summary>
        /// Notifies listeners that the selection state has been changed.
        /// </summary>
        protected virtual void OnSelectInvoke(bool state)
        {
            if (onSelect != null)
                onSelect(this, state);
        }

        /// <summary>
        /// Occurs when the visibility state changed.
        /// </summary>
        public event StateEventHandler OnShow
        {
            add => onShow = (StateEventHandler)Delegate.Combine(onShow, value);

            remove => onShow = (StateEventHandler)Delegate.Remove(onShow, value);
        }

        /// <summary>
        /// Notifies listeners that the visibility state has changed.
        /// </summary>
        protected virtual void OnShowInvoke(bool state)
        {
            if (onShow != null)
                onShow(this, state);
        }

        /// <summary>
        /// Occurs when the instance is being transformed.
        /// </summary>
        public event TransformEventHandler OnTransform
        {
            add => onTransform = (TransformEventHandler)Delegate.Combine(onTransform, value);

            remove => onTransform = (TransformEventHandler)Delegate.Remove(onTransform, value);
        }

        /// <summary>
        /// Notifies listeners that the instance has been transformed.
        /// </summary>
        protected virtual void OnTransformInvoke()
        {
            if (onTransform != null)
                onTransform(this);
        }

        /// <summary>
        /// Occurs when the entire system needs to unload their associated content.
        /// </summary>
        public event ContentEventHandler OnUnloadContent
        {
            add => onUnloadContent = (ContentEventHandler)Delegate.Combine(onUnloadContent, value);

            remove => onUnloadContent = (ContentEventHandler)Delegate.Remove(onUnloadContent, value);
        }

        /// <summary>
        /// Notifies listeners that the entire system needs to unload their associated content.
        /// </summary>
        protected virtual void OnUnloadContentInvoke(ContentManager contentManager, ResourceContentManager resourceManager)
        {
            if (onUnloadContent != null)
                onUnloadContent(this, contentManager, resourceManager);
        }
        #endregion

        /// <summary>
        /// Adds a child node to this instance.
        /// </summary>
        public void AddChild(SceneNode child)
        {
            if (child == null)
                return;

            // Remove node from previous list
            if (child.parent != null)
                child.RemoveFromParent();

            // Assign owner (to the whole subtree) and parent to the child
            child.SetOwner(owner);
            child.parent = this;

            children.Add(child);

            // The child's world values now follow this node.
            child.InvalidateTransformation();

            // Raise corresponding event
            OnAddChildInvoke(child);
        }

        /// <summary>
        /// Adds a child node to this instance and assigns the specified transformation.
        /// </summary>
        public void AddChild(SceneNode child, Transform transform)
        {
            // Add child
            AddChild(child);

            // Set transformation on child
            child.SetLocalTransform(transform);
        }

        /// <summary>
        /// Adds an entity to this instance.
        /// </summary>
        public void AddEntity(EntityBase entity)
        {
            // Duplicates are ignored, so an entity is attached at most once.
            if (entities.Contains(entity))
                return;

            entities.Add(entity);
            entity.Node = this;

            SetNeedsBoundingBoxUpdate(true);
        }

        /// <summary>
        /// Determines whether the instance contains the specified point.
        /// </summary>
        public virtual ContainmentType Contains(Vector3 point)
        {
            // All containment tests use the lazily refreshed world box.
            return WorldBoundingBox.Contains(point);
        }

        /// <summary>
        /// Determines whether the instance contains the specified point.
        /// </summary>
        public virtual void Contains(ref Vector3 point, out ContainmentType result)
        {
            WorldBoundingBox.Contains(ref point, out result);
        }

        /// <summary>
        /// Determines whether the instance contains the specified bounding box.
        /// </summary>
        public virtual ContainmentType Contains(BoundingBox boundingBox)
        {
            return WorldBoundingBox.Contains(boundingBox);
        }

        /// <summary>
        /// Determines whether the instance contains the specified bounding box.
        /// </summary>
        public virtual void Contains(ref BoundingBox boundingBox, out ContainmentType result)
        {
            WorldBoundingBox.Contains(ref boundingBox, out result);
        }

        /// <summary>
        /// Determines whether the instance contains the specified bounding sphere.
        /// </summary>
        public virtual ContainmentType Contains(BoundingSphere boundingSphere)
        {
            return WorldBoundingBox.Contains(boundingSphere);
        }

        /// <summary>
        /// Determines whether the instance contains the specified bounding sphere.
        /// </summary>
        public virtual void Contains(ref BoundingSphere boundingSphere, out ContainmentType result)
        {
            WorldBoundingBox.Contains(ref boundingSphere, out result);
        }

        /// <summary>
        /// Determines whether the instance contains the specified view frustum.
        /// </summary>
        public virtual ContainmentType Contains(BoundingFrustum boundingFrustum)
        {
            return WorldBoundingBox.Contains(boundingFrustum);
        }

        /// <summary>
        /// Determines whether the instance contains the specified view frustum.
        /// </summary>
        public virtual void Contains(ref BoundingFrustum boundingFrustum, out ContainmentType result)
        {
            // The ref frustum overload is assigned through the by-value call on the box.
            result = WorldBoundingBox.Contains(boundingFrustum);
        }

        /// <summary>
        /// Determines whether the instance contains the specified scene node.
        /// </summary>
        public virtual ContainmentType Contains(SceneNode node)
        {
            // The other node's box is refreshed on read too.
            return WorldBoundingBox.Contains(node.WorldBoundingBox);
        }

        /// <summary>
        /// Determines whether the instance is connected to the specified scene node.
        /// </summary>
        public virtual void Contains(ref SceneNode node, out ContainmentType result)
        {
            result = WorldBoundingBox.Contains(node.WorldBoundingBox);
        }

        /// <summary>
        /// Determines whether this instance contains a child with the specified name. If nested, children's children will also be evaluated.
        /// </summary>
        public bool ContainsChild(String name, bool nested)
        {
            // Validate name
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // A match on this node's own name counts, so searching for a node's own name returns
            // true.
            if (name == this.name)
                return true;

            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].name == name)
                    return true;

                if (nested && children[i].ContainsChild(name, nested))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance contains the specified child node. If nested, children's children will also be evaluated.
        /// </summary>
        public bool ContainsChild(SceneNode node, bool nested)
        {
            // Validate node
            if (node == null)
                throw new SceneException("Failed to validate scene node.", new ArgumentNullException("node"));

            if (this == node)
                return true;

            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] == node)
                    return true;

                if (nested && children[i].ContainsChild(node, nested))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Initializes and adds a child node to the instance.
        /// </summary>
        /// <typeparam name="T">The node type.</typeparam>
        /// <param name="reader">The reader from the scene document.</param>
        public T CreateChild<T>(ContentReader reader) where T : SceneNode, new()
        {
            // The reader is not used. The child gets no name and keeps its default transform.
            T child = new T();
            AddChild(child);
            return child;
        }

        /// <summary>
        /// Initializes and adds a child node to the instance.
        /// </summary>
        /// <typeparam name="T">The node type.</typeparam>
        /// <param name="name">The name of the instance.</param>
        public T CreateChild<T>(String name)
            where T : SceneNode, new()
        {
            T child = new T();
            child.name = name;
            AddChild(child);
            return child;
        }

        /// <summary>
        /// Initializes and adds a child node to the instance and assigns a transformation.
        /// </summary>
        /// <typeparam name="T">The node type.</typeparam>
        /// <param name="name">The name of the instance.</param>
        /// <param name="transform">The transformation.</param>
        public T CreateChild<T>(String name, Transform transform)
            where T : SceneNode, new()
        {
            T child = new T();
            child.name = name;
            AddChild(child, transform);
            return child;
        }

        /// <summary>
        /// Ensures the bounding box is updated when it has been invalidated.
        /// </summary>
        protected void EnsureBoundingBoxUpdate()
        {
            if (GetNeedsBoundingBoxUpdate())
                RefreshBoundingBox();
        }

        /// <summary>
        /// Ensures the transformation is updated when it has been invalidated.
        /// </summary>
        protected void EnsureTransformationUpdate()
        {
            // ForceWorldMatrix nodes never clear their need state through RefreshMatrix, so every
            // read re-pushes the forced matrix to the children and raises OnTransform each time.
            if (ForceWorldMatrix)
            {
                OnTransformInvoke();

                // Update all child nodes with the forced matrix
                for (int i = 0; i < children.Count; i++)
                    children[i].RefreshMatrix(true);

                SetNeedsChildUpdate(false);
                SetNeedsBoundingBoxUpdate(true);
                SetNeedsTransformUpdate(false);

                return;
            }

            // Only an invalidated node recomputes. The recursion into children inside
            // RefreshMatrix keeps the subtree consistent with this node.
            if (GetNeedsTransformUpdate())
                RefreshMatrix(false);
        }

        /// <summary>
        /// Gets the child node at the specified index.
        /// </summary>
        /// <param name="index">The index of the node.</param>
        public SceneNode GetChild(int index)
        {
            // Only direct children are indexed.
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException("index");

            return children[index];
        }

        /// <summary>
        /// Gets the child node whose name to match the specified string.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public SceneNode GetChild(String name)
        {
            // Validate name
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // Are we looking for ourselves?
            if (this.name == name)
                return this;

            SceneNode node;

            // Lookup child nodes, and then recursively ask each child to look upon its children
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].name == name)
                    return children[i];

                // The search is depth-first in child order, so the first match in that order wins
                // when names repeat. It returns null when nothing matches.
                node = children[i].GetChild(name);

                if (node != null)
                    return node;
            }

            // Child does not exist ...
            return null;
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified box.
        /// </summary>
        public virtual bool Intersects(BoundingBox boundingBox)
        {
            return WorldBoundingBox.Intersects(boundingBox);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified box.
        /// </summary>
        public virtual void Intersects(ref BoundingBox boundingBox, out bool result)
        {
            WorldBoundingBox.Intersects(ref boundingBox, out result);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified sphere.
        /// </summary>
        public virtual bool Intersects(BoundingSphere boundingSphere)
        {
            return WorldBoundingBox.Intersects(boundingSphere);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified sphere.
        /// </summary>
        public virtual void Intersects(ref BoundingSphere boundingSphere, out bool result)
        {
            WorldBoundingBox.Intersects(ref boundingSphere, out result);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified view frustum.
        /// </summary>
        public virtual bool Intersects(BoundingFrustum boundingFrustum)
        {
            return WorldBoundingBox.Intersects(boundingFrustum);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified view frustum.
        /// </summary>
        public virtual void Intersects(ref BoundingFrustum boundingFrustum, out bool result)
        {
            result = WorldBoundingBox.Intersects(boundingFrustum);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with and on/behind the specified plane.
        /// </summary>
        public virtual PlaneIntersectionType Intersects(Plane plane)
        {
            return WorldBoundingBox.Intersects(plane);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with and on/behind the specified plane.
        /// </summary>
        public virtual void Intersects(ref Plane plane, out PlaneIntersectionType result)
        {
            WorldBoundingBox.Intersects(ref plane, out result);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified ray and the distance at which they collide.
        /// </summary>
        public virtual Nullable<float> Intersects(Ray ray)
        {
            return WorldBoundingBox.Intersects(ray);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified ray and the distance at which they collide.
        /// </summary>
        public virtual void Intersects(ref Ray ray, out Nullable<float> result)
        {
            WorldBoundingBox.Intersects(ref ray, out result);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified node.
        /// </summary>
        public virtual bool Intersects(ref SceneNode node)
        {
            return WorldBoundingBox.Intersects(node.WorldBoundingBox);
        }

        /// <summary>
        /// Gets whether the <see cref="BoundingBox"/> in world space collides with the specified node.
        /// </summary>
        public virtual void Intersects(ref SceneNode node, out bool result)
        {
            result = WorldBoundingBox.Intersects(node.WorldBoundingBox);
        }

        /// <summary>
        /// Invalidates the bounding box for this instance.
        /// </summary>
        protected void InvalidateBoundingBox()
        {
            SetNeedsBoundingBoxUpdate(true);
        }

        /// <summary>
        /// Internal use; function only used internally by the application.
        /// </summary>
        protected void InvalidateChildren()
        {
            // This flag is set only on leaf nodes, then the walk continues to every ancestor.
            if (children.Count == 0)
                SetNeedsChildUpdate(true);

            // Propagate up to the root
            if (parent != null)
                parent.InvalidateChildren();
        }

        /// <summary>
        /// Invalidates the transformation for this instance.
        /// </summary>
        protected void InvalidateTransformation()
        {
            // Guarding on the flag stops repeated invalidations from walking up to the root and
            // re-flagging the bounding box again. Once set, later changes ride on the pending
            // refresh.
            if (!GetNeedsTransformUpdate())
            {
                // Invalidate transformation
                SetNeedsTransformUpdate(true);

                // Invalidate children
                InvalidateChildren();

                // Invalidate bounding box of this node
                InvalidateBoundingBox();

                // The children's world values follow this node
                for (int i = 0; i < children.Count; i++)
                    children[i].InvalidateTransformation();
            }
        }

        /// <summary>
        /// Loads all graphics related stuff for rendering, including all child nodes and entities that belong to this instance.
        /// </summary>
        public virtual void LoadContent()
        {
            // Load main content
            OnLoadContentInvoke(Owner.ContentManager, Owner.GetResourceContentManager());

            // Load content of all attached entities
            for (int i = 0; i < entities.Count; i++)
                entities[i].LoadContent(owner.ContentManager, owner.GetResourceContentManager(), Owner.RenderQueue);

            // Load content of all child nodes
            for (int i = 0; i < children.Count; i++)
                children[i].LoadContent();
        }

        /// <summary>
        /// Orients this instance to look at the specified position on the (X,Z)-axis only.
        /// </summary>
        /// <param name="x">The x-coordinate of the position.</param>
        /// <param name="z">The z-coordinate of the position.</param>
        public void LookAt(float x, float z)
        {
            // Look at
            LookAt(new Vector3(x, WorldPosition.Y, z));
        }

        /// <summary>
        /// Orients this instance to look at the specified position.
        /// </summary>
        /// <param name="target">The position to look at.</param>
        public void LookAt(Vector3 target)
        {
            LookAt(target, Space.World);
        }

        /// <summary>
        /// Orients this instance to look at the specified position in the specified space.
        /// </summary>
        /// <param name="target">The position to look at.</param>
        /// <param name="space">The transform space.</param>
        public void LookAt(Vector3 target, Space space)
        {
            LookAt(target, space, Vector3.Forward);
        }

        /// <summary>
        /// Orients this instance to look at the specified position in the specified space whilst keeping the orientation normalized to the specified local direction.
        /// </summary>
        /// <param name="target">The position to look at.</param>
        /// <param name="space">The transform space.</param>
        /// <param name="local">The axis normalization.</param>
        public void LookAt(Vector3 target, Space space, Vector3 local)
        {
            // Work in world space
            Vector3 direction = target - WorldPosition;

            // Look towards
            SetDirection(direction, space, local);
        }

        /// <summary>
        /// Translates the instance the amount the specified in parent space.
        /// </summary>
        /// <param name="x">The x-block amount.</param>
        /// <param name="y">The y-block amount.</param>
        /// <param name="z">The z-block amount.</param>
        public void Move(float x, float y, float z)
        {
            Vector3 vector;

            // The fields are assigned one by one, which avoids a constructor call.
            vector.X = x;
            vector.Y = y;
            vector.Z = z;

            // Call virtual function
            Move(vector, Space.Parent);
        }

        /// <summary>
        /// Translates the instance the amount the specified in parent space.
        /// </summary>
        /// <param name="vector">The distance to move.</param>
        public void Move(Vector3 vector)
        {
            Move(vector, Space.Parent);
        }

        /// <summary>
        /// Translates the instance the amount the specified in the specified space.
        /// </summary>
        /// <param name="x">The x-block amount.</param>
        /// <param name="y">The y-block amount.</param>
        /// <param name="z">The z-block amount.</param>
        /// <param name="space">The transform space.</param>
        public void Move(float x, float y, float z, Space space)
        {
            Vector3 vector;

            vector.X = x;
            vector.Y = y;
            vector.Z = z;

            // Move
            Move(vector, space);
        }

        /// <summary>
        /// Translates the instance the amount the specified in the specified space.
        /// </summary>
        /// <param name="vector">The added amount to the current position.</param>
        /// <param name="space">The transform space.</param>
        public void Move(Vector3 vector, Space space)
        {
            // Quick return?
            if (vector == Vector3.Zero)
                return;

            // The transform is a struct copy, so edits take effect only through SetLocalTransform.
            Transform tf = GetLocalTransform();

            // Branch by transform space
            switch (space)
            {
                // Transform with translation peformed in world space
                case Space.World:
                    // Transform vector from world space to parent space
                    if (parent != null)
                        vector = Vector3.Transform(Vector3.Divide(vector, InheritScale ? parent.WorldScale : Vector3.One), Quaternion.Inverse(parent.WorldOrientation));

                    tf.Position += vector;
                    break;

                // Transform with translation performed along the local orientation of this instance.
                case Space.Local:
                    // A local move is the vector rotated by this node's own local orientation, in
                    // parent space.
                    tf.Position += Vector3.Transform(vector, localTransform.Orientation);
                    break;

                // Transform with translation performed in parent space
                case Space.Parent:
                    tf.Position += vector;
                    break;
            }

            // SetLocalTransform already invalidates, so the call after it only repeats the request
            // and is a no-op while the flag is set.
            SetLocalTransform(tf);

            // Invalidate the whole matrix update
            InvalidateTransformation();
        }

        /// <summary>
        /// Pitches the object around its body-centered axes, using the specified angle.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees along the X-axis.</param>
        public void Pitch(float angle)
        {
            // Apply to the body-centered axes
            Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(angle)),
            Space.Local);
        }

        /// <summary>
        /// Pitches the object around its axes of the specified transform space, using the specified angle.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees.</param>
        public void Pitch(float angle, Space space)
        {
            // Rotate around X axis
            Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(angle)), space);
        }

        /// <summary>
        /// Removes the child node at the specified index from the instance.
        /// </summary>
        /// <param name="index">The zero-based index of the node.</param>
        public void RemoveChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException("index");

            RemoveChild(children[index]);
        }

        /// <summary>
        /// Removes the first child node with the specified name.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public void RemoveChild(String name)
        {
            // Remove child node
            for (int i = 0; i < children.Count; i++)
            {
                // Only direct children are searched, unlike GetChild(String), which recurses.
                if (children[i].Name == name)
                {
                    RemoveChild(children[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes a child node from the instance.
        /// </summary>
        /// <param name="child">The child node to remove.</param>
        public void RemoveChild(SceneNode child)
        {
            if (child != null)
            {
                // Unknown children are ignored silently.
                if (!children.Contains(child))
                    return;

                // Raise corresponding events first!
                OnRemoveChildInvoke(child);

                // The child keeps its placement: its world transform becomes its local one.
                Transform world = child.GetWorldTransform();

                children.Remove(child);

                child.parent = null;

                child.SetLocalTransform(world);
            }
        }

        /// <summary>
        /// Removes all child nodes from the instance.
        /// </summary>
        public void RemoveChildren()
        {
            // This iterates backwards because each removal shrinks the collection.
            for (int i = children.Count - 1; i >= 0; i--)
                children[i].RemoveFromParent();
        }

        /// <summary>
        /// Removes an entity from this instance.
        /// </summary>
        public void RemoveEntity(EntityBase entity)
        {
            if (!entities.Contains(entity))
                return;

            entities.Remove(entity);
            entity.Node = null;

            SetNeedsBoundingBoxUpdate(true);
        }

        /// <summary>
        /// Removes this instance from its parent.
        /// </summary>
        public void RemoveFromParent()
        {
            if (parent != null)
                parent.RemoveChild(this);
        }

        /// <summary>
        /// Restores the initial transformation values of this node.
        /// </summary>
        public void RestoreInitialTransformation()
        {
            // Update initial transformation
            localTransform = initialTransform;

            // Invalidate the whole matrix update
            InvalidateTransformation();
        }

        /// <summary>
        /// Rolls the object around its body-centered axes, using the specified angle.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees along the Z-axis.</param>
        public void Roll(float angle)
        {
            // Apply to the body-centered axes
            Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.ToRadians(angle)), Space.Local);
        }

        /// <summary>
        /// Rolls the object around its axes of the specified transform space, using the specified angle.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees.</param>
        /// <param name="space">The transform space.</param>
        public void Roll(float angle, Space space)
        {
            // Rotate around Z axis
            Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.ToRadians(angle)), space);
        }

        /// <summary>
        /// Applies the specified rotation to the object, using the specified angles, in local space axes.
        /// </summary>
        /// <param name="pitch">The amount of pitch, in radians.</param>
        /// <param name="yaw">The amount of yaw, in radians.</param>
        /// <param name="roll">The amount of roll, in radians.</param>
        public void Rotate(float pitch, float yaw, float roll)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll), Space.Local);
        }

        /// <summary>
        /// Applies the specified rotation to the object, using the specified angles and rotation space.
        /// </summary>
        /// <param name="pitch">The amount of pitch, in radians.</param>
        /// <param name="yaw">The amount of yaw, in radians.</param>
        /// <param name="roll">The amount of roll, in radians.</param>
        /// <param name="space">The space in which the rotation is applied.</param>
        public void Rotate(float pitch, float yaw, float roll, Space space)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll), space);
        }

        /// <summary>
        /// Applies the specified rotation to the object, around the specified axis in local space axes.
        /// </summary>
        /// <param name="axis">The axis of rotation.</param>
        /// <param name="angle">The angle of rotation, in radians.</param>
        public void Rotate(Vector3 axis, float angle)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromAxisAngle(axis, angle), Space.Local);
        }

        /// <summary>
        /// Applies the specified rotation to the object, around the specified axis, using the specified angle and rotation space.
        /// </summary>
        /// <param name="axis">The axis of rotation.</param>
        /// <param name="angle">The angle of rotation, in radians.</param>
        /// <param name="space">The space in which the rotation is applied.</param>
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromAxisAngle(axis, angle), space);
        }

        /// <summary>
        /// Applies the specified rotation to the instance in local space.
        /// </summary>
        public void Rotate(Quaternion rotation)
        {
            // Call virtual function
            Rotate(rotation, Space.Local);
        }

        /// <summary>
        /// Applies the specified rotation to the object, using the specified rotation space.
        /// </summary>
        /// <param name="rotation">The rotation.</param>
        /// <param name="space">The space in which the rotation is applied.</param>
        public void Rotate(Quaternion rotation, Space space)
        {
            // Work on the local transformation
            var tf = GetLocalTransform();

            // Branch by transform space
            switch (space)
            {
                // Rotate around axis in WORLD space
                case Space.World:
                    // The world-axis rotation is conjugated into this node's frame (inverse world
                    // × rotation × world) and then post-multiplied like a local rotation.
                    tf.Orientation = tf.Orientation * Quaternion.Inverse(WorldOrientation) * rotation * WorldOrientation;
                    break;

                // Rotate around axis in LOCAL space
                case Space.Local:
                    // Post-multiplying applies the rotation about the node's own axes.
                    // Pre-multiplying, as in the Parent case, uses the parent's axes.
                    tf.Orientation = tf.Orientation * rotation;
                    break;

                // Rotate around axis in PARENT space
                case Space.Parent:
                    tf.Orientation = rotation * tf.Orientation;
                    break;
            }

            SetLocalTransform(tf);

            // Invalidate the whole matrix update
            InvalidateTransformation();
        }

        /// <summary>
        /// Rotates the object in local space, using the specified rotation.
        /// </summary>
        public void Rotate(Matrix rotation)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromRotationMatrix(rotation), Space.Local);
        }

        /// <summary>
        /// Applies the specified rotation to the object, using the specified rotation space.
        /// </summary>
        public void Rotate(Matrix rotation, Space space)
        {
            // Call virtual function
            Rotate(Quaternion.CreateFromRotationMatrix(rotation), space);
        }

        /// <summary>
        /// Rotates the direction of the object, by specified rotation in the specified space and direction in local space.
        /// </summary>
        public void SetDirection(Vector3 direction, Space space, Vector3 local)
        {
            // This throws, so Direction's setter and every LookAt overload throw too.
            throw new Exception("Not supported!");
        }

        /// <summary>
        /// Stores the initial transformation values of this node.
        /// </summary>
        public void StoreInitialTransformation()
        {
            // Update initial transformation
            initialTransform = localTransform;
        }

        /// <summary>
        /// Releases all shared content for rendering of this instance, including all child nodes and entities that belong to this instance.
        /// </summary>
        public virtual void UnloadContent()
        {
            // Unload main content
            OnUnloadContentInvoke(Owner.ContentManager, Owner.GetResourceContentManager());

            // Unload content of all attached entities
            for (int i = 0; i < entities.Count; i++)
                entities[i].UnloadContent(Owner.RenderQueue);

            // Unload content of all child nodes
            for (int i = 0; i < children.Count; i++)
                children[i].UnloadContent();
        }

        /// <summary>
        /// Updates the specified time for this instance.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Controllers run before entities and children, so changes they make are seen by both
            // in the same frame.
            UpdateControllers(this, gameTime);

            // Update all entities
            for (int i = 0; i < entities.Count; i++)
                entities[i].Update(gameTime);

            // Update all child objects
            for (int i = 0; i < children.Count; i++)
                children[i].Update(gameTime);
        }

        /// <summary>
        /// Refresh the bounding box.
        /// </summary>
        private void RefreshBoundingBox()
        {
            // The entity boxes are merged into a copy of the local box, so the stored box stays as set.
            BoundingBox box = localBoundingBox;
            if (ForceWorldMatrix)
            {
                // Merge with entity bounding boxes
                if (UseEntityBoundingBox)
                {
                    for (int i = 0; i < entities.Count; i++)
                        box = BoundingBox.CreateMerged(box, entities[i].BoundingBox);
                }

                // Updated world bounding box from the forced matrix
                worldBoundingBox = MathUtils.Transform(ref box, ref worldForceMatrix);
            }
            else
            {
                // The world matrix must be current before it is used to transform the box below.
                EnsureTransformationUpdate();

                // Merge with entity bounding boxes
                if (UseEntityBoundingBox)
                {
                    for (int i = 0; i < entities.Count; i++)
                        box = BoundingBox.CreateMerged(box, entities[i].BoundingBox);
                }

                // Updated world bounding box
                worldBoundingBox = MathUtils.Transform(ref box, ref worldMatrix);
            }

            // Clearing last means any invalidation raised during the transform above is
            // overwritten.
            SetNeedsBoundingBoxUpdate(false);
        }

        /// <summary>
        /// Ensures all light objects affect within their effective range.
        /// </summary>
        private void EnsureLightRefresh()
        {
            // Lazily created so a node that is never asked about lights allocates nothing.
            if (affectingLights == null)
                affectingLights = new List<LightEntity>();

            // The query runs at most once per LightRefreshRate+1 frames. For example, with rate 2,
            // after a query at frame 10 the next runs at frame 13. Because affectingLightsFrame
            // starts at 0, the first query waits until the frame count passes the rate.
            int frame = Elder.Core.GameManager.Instance.FrameCount;

            // Update the collection of lights affecting this node only every N frames
            if (frame <= affectingLightsFrame + Owner.LightRefreshRate)
                return;

            // Update current frame
            affectingLightsFrame = frame;

            // A failing query leaves the list cleared or partly filled until the next refresh
            // window. The exception is swallowed.
            try
            {
                // Clear all light references
                affectingLights.Clear();

                // Query for new content, with the refreshed world box
                BoundingBox box = WorldBoundingBox;
                owner.Query(ref box, affectingLights);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refresh the matrix transformation.
        /// </summary>
        /// <param name="force">Whether to update even if the transformation has not been invalidated.</param>
        private void RefreshMatrix(bool force)
        {
            // A forced refresh from the parent cascades to every descendant, since "update" is
            // passed down as the force flag; an unforced call stops at the first clean node.
            bool update = force || GetNeedsTransformUpdate();

            if (!update)
                return;

            // A node with ForceWorldMatrix keeps its worldForceMatrix and skips local composition,
            // but its children are still refreshed below.
            if (!ForceWorldMatrix)
            {
                if (parent != null)
                {
                    // Reading parent.WorldOrientation may itself refresh the parent first, so the
                    // parent's world values are current before they are combined here.
                    Quaternion parentOrientation = parent.WorldOrientation;

                    // Combine orientation with parent's world orientation
                    worldTransform.Orientation = Quaternion.Multiply(parentOrientation, localTransform.Orientation);

                    // Rotate positional offset by parent's world orientation
                    worldTransform.Position = Vector3.Transform(localTransform.Position, parentOrientation);

                    // With InheritScale off, the child's position offset is rotated but not scaled
                    // by the parent. For example, a local position (1,0,0) under a parent scaled
                    // by 2 stays 1 unit from the parent instead of 2.
                    if (InheritScale)
                    {
                        Vector3 parentScale = parent.WorldScale;

                        // Scale positional offset and scale by parent's world scaling
                        worldTransform.Position = Vector3.Multiply(worldTransform.Position, parentScale);
                        // World scale is the component-wise product. For example, a local scale
                        // (1,2,1) under a parent world scale (2,2,2) gives (2,4,2).
                        worldTransform.Scale = Vector3.Multiply(localTransform.Scale, parentScale);
                    }
                    else
                    {
                        // Don't inherit parent scaling, set scale to local scale
                        worldTransform.Scale = localTransform.Scale;
                    }

                    // Add parent's world position
                    worldTransform.Position += parent.WorldPosition;
                }
                else
                {
                    // Root node, world transformation is equal to local transformation
                    worldTransform = localTransform;
                }

                // Both matrices are rebuilt only on this path; the Local getter refreshes first.
                worldMatrix = worldTransform.Matrix;
                localMatrix = localTransform.Matrix;

                SetNeedsTransformUpdate(false);

                OnTransformInvoke();
            }

            // Update all child nodes
            for (int i = 0; i < children.Count; i++)
                children[i].RefreshMatrix(update);

            // These flags are cleared or set even when ForceWorldMatrix skipped the recomposition,
            // so the bounding box is always rebuilt after any refresh.
            SetNeedsChildUpdate(false);
            SetNeedsBoundingBoxUpdate(true);
            SetNeedsTransformUpdate(false);
        }

        /// <summary>
        /// Yaws the object around the Y-axis, using the specified angle, in world space when the yaw axis is fixed and parent space otherwise.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees along the Y-axis.</param>
        public void Yaw(float angle)
        {
            // A fixed yaw axis rotates about world up, so pitch or roll already applied does not
            // tilt the yaw axis.
            if (IsYawAxisFixed)
                Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(angle)), Space.World);
            else
                Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(angle)), Space.Parent);
        }

        /// <summary>
        /// Yaws the object around its axes of the specified transform space, using the specified angle.
        /// </summary>
        /// <param name="angle">The amount of rotation, in degrees.</param>
        /// <param name="space">The transform space.</param>
        public void Yaw(float angle, Space space)
        {
            // Rotate around Y axis
            Rotate(Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.ToRadians(angle)), space);
        }

        /// <summary>
        /// Gets or sets the user-defined tag for this instance.
        /// </summary>
        /// <remarks>
        /// The Tag is simply user-defined data. In most cases, you should avoid using this 'feature' in favor of storing the necassary data directly in a derived class. This should be used if you have a limited amount of state that needs to be tracked and you cannot store it directly in a derived class. Note that every node also has a <see cref="Handle"/> property of the same type.
        /// </remarks>
        public object Tag
        {
            get => tag;
            set => tag = value;
        }

        /// <summary>
        /// Gets the user defined tag associated with this instance.
        /// </summary>
        /// <typeparam name="T">The type of the user-defined data.</typeparam>
        public T GetTag<T>()
        {
            // The cast throws when the tag is of another type. A null tag only succeeds for
            // reference or nullable T.
            return (T)tag;
        }

        /// <summary>
        /// Gets or sets the user-defined handle for this instance.
        /// </summary>
        /// <remarks>
        /// The Handle is simply user-defined data. In most cases, you should avoid using this 'feature' in favor of storing the necassary data directly in a derived class. This should be used if you have a limited amount of state that needs to be tracked and you cannot store it directly in a derived class. Note that every node also has a <see cref="Tag"/> property of the same type.
        /// </remarks>
        public object Handle
        {
            get => handle;
            set => handle = value;
        }

        /// <summary>
        /// Gets the user defined handle associated with this instance.
        /// </summary>
        /// <typeparam name="T">The type of the user-defined data.</typeparam>
        public T GetHandle<T>()
        {
            return (T)handle;
        }

        /// <summary>
        /// Gets the position of the emitter in world space.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 SoundPosition =>
            World.Translation;

        /// <summary>
        /// Gets the forward orientation of the emitter.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 SoundForward =>
            World.Forward;

        /// <summary>
        /// Gets the upward orientation of the emitter.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 SoundUp =>
            World.Up;

        /// <summary>
        /// Gets the velocity of the emitter.
        /// </summary>
        public virtual Microsoft.Xna.Framework.Vector3 SoundVelocity =>
            Microsoft.Xna.Framework.Vector3.Zero;

        /// <summary>
        /// Draws the world bounding box of this instance and all child nodes with the specified debugger.
        /// </summary>
        public virtual void Debug(IDebugger debugger, object data)
        {
            // The world bounding box is read here, which may trigger a transform and box refresh.
            debugger.AddBoundingBox(WorldBoundingBox, Color.Red);

            for (int i = 0; i < children.Count; i++)
                children[i].Debug(debugger, data);
        }

        /// <summary>
        /// Gets whether the instance has been disposed.
        /// </summary>
        public bool IsDisposed =>
            isDisposed;

        /// <summary>
        /// Releases all resources used by this <see cref="SceneNode"/>.
        /// </summary>
        public void Dispose()
        {
            // Check to see if Dispose has already been called.
            if (!isDisposed)
                isDisposed = Disposing();

            // Take this object off the finalization queue
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the disposing state when object is going to be disposed.
        /// </summary>
        protected virtual bool Disposing()
        {
            // Handle
            if (handle != null)
            {
                // Tag and handle are disposed when they are IDisposable, so objects shared
                // elsewhere through them are disposed too.
                if (handle is IDisposable)
                    (handle as IDisposable).Dispose();

                handle = null;
            }

            // Tag
            if (tag != null)
            {
                if (tag is IDisposable)
                    (tag as IDisposable).Dispose();

                tag = null;
            }

            // Entities
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i] != null)
                {
                    entities[i].Dispose();
                    entities[i] = null;
                }
            }

            // After disposal the entity and child lists are null, so EntityCount, Update,
            // LoadContent and similar members throw.
            entities = null;

            // Children
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] != null)
                {
                    children[i].Dispose();
                    // Children are disposed without leaving their parent's collection, and their
                    // parent links still point here.
                    children[i] = null;
                }
            }

            children = null;

            return true;
        }

        /// <summary>
        /// Represents the method that will handle a state event.
        /// </summary>
        public delegate void StateEventHandler(SceneNode sender, bool state);

        /// <summary>
        /// Represents the method that will handle a hierarchy event.
        /// </summary>
        public delegate void HierarchyEventHandler(SceneNode sender, SceneNode node);

        /// <summary>
        /// Represents the method that will handle an initialization event.
        /// </summary>
        public delegate void InitializeEventHandler(SceneNode sender, params String[] arguments);

        /// <summary>
        /// Represents the method that will handle a transformation event.
        /// </summary>
        public delegate void TransformEventHandler(SceneNode sender);
    }
}
