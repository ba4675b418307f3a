namespace Elder.Core.SceneGraph
{
    using System;
    using System.Collections.Generic;
    using Elder.Core.Debugger;
    using Elder.Core.Entities;
    using Elder.Core.Graphic;
    using Elder.Core.PostProcessor;
    using Elder.Core.Exceptions;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Elder.Core.Helper;

    /// <summary>
    /// A closed scene containing objects, lights,...
    /// </summary>
    public partial class Scene : IDisposable, IDebugable
    {
        /// <summary>
        /// Default updates per second of light.
        /// </summary>
        public const int DefaultLightUpdateRate = 3;

        /// <summary>
        /// Physics updates per second.
        /// </summary>
        public const float DefaultPhysicUpdateRate = 1f / 60f;

        /// <summary>
        /// Scene flags
        /// </summary>
        private SceneFlags flags = SceneFlags.Default;

        /// <summary>
        /// The sky
        /// </summary>
        private Sky sky;

        /// <summary>
        /// The post processors
        /// </summary>
        private PostProcessorManager post;

        /// <summary>
        /// The root node
        /// </summary>
        private SceneNode rootNode;

        /// <summary>
        /// The content manager
        /// </summary>
        private ResourceContentManager resMgr;

        /// <summary>
        /// The lights
        /// </summary>
        private List<LightEntity> lights = new List<LightEntity>();

        /// <summary>
        /// The light refresh rate
        /// </summary>
        private int lightRefreshRate = DefaultLightUpdateRate;

        /// <summary>
        /// The lights per object
        /// </summary>
        private int lightsPerObject = 3;

        /// <summary>
        /// The geometry buffer.
        /// </summary>
        private RenderQueue renderQueue;

        /// <summary>
        /// Depth map effect.
        /// </summary>
        private Effect depthMapEffect;

        /// <summary>
        /// 2D depth map.
        /// </summary>
        private Texture2D depthMap;

        /// <summary>
        /// Whether this instance is disposed.
        /// </summary>
        [NonSerialized]
        private bool isDisposed;

        /// <summary>
        /// Sets the culling.
        /// </summary>
        /// <value>The culling.</value>
        public bool UseCulling
        {
            // The flag setters below touch the bits only when the state changes, so setting the
            // current value again does nothing.
            get { return (this.flags & SceneFlags.UseCulling) != 0; }
            set
            {
                if (value && !this.UseCulling)
                {
                    this.flags |= SceneFlags.UseCulling;
                }
                else if (!value && this.UseCulling)
                {
                    this.flags &= ~SceneFlags.UseCulling;
                }
            }
        }

        /// <summary>
        /// Sets the fog.
        /// </summary>
        /// <value>The fog.</value>
        public bool UseFog
        {
            get { return (this.flags & SceneFlags.UseFog) != 0; }
            set
            {
                if (value && !this.UseFog)
                {
                    this.flags |= SceneFlags.UseFog;
                }
                else if (!value && this.UseFog)
                {
                    this.flags &= ~SceneFlags.UseFog;
                }
            }
        }

        /// <summary>
        /// Sets the reflection.
        /// </summary>
        /// <value>The reflection.</value>
        public bool UseReflection
        {
            get { return (this.flags & SceneFlags.UseReflection) != 0; }
            set
            {
                if (value && !this.UseReflection)
                {
                    this.flags |= SceneFlags.UseReflection;
                }
                else if (!value && this.UseReflection)
                {
                    this.flags &= ~SceneFlags.UseReflection;
                }
            }
        }

        /// <summary>
        /// Sets the refraction.
        /// </summary>
        /// <value>The refraction.</value>
        public bool UseRefraction
        {
            get { return (this.flags & SceneFlags.UseRefraction) != 0; }
            set
            {
                if (value && !this.UseRefraction)
                {
                    this.flags |= SceneFlags.UseRefraction;
                }
                else if (!value && this.UseRefraction)
                {
                    this.flags &= ~SceneFlags.UseRefraction;
                }
            }
        }

        /// <summary>
        /// Sets the sky.
        /// </summary>
        /// <value>The sky.</value>
        public bool UseSky
        {
            get { return (this.flags & SceneFlags.UseSky) != 0; }
            set
            {
                if (value && !this.UseSky)
                {
                    this.flags |= SceneFlags.UseSky;
                }
                else if (!value && this.UseSky)
                {
                    this.flags &= ~SceneFlags.UseSky;
                }
            }
        }

        /// <summary>
        /// Gets the content manager.
        /// </summary>
        public ContentManager ContentManager { get; set; }

        /// <summary>
        /// Gets the depth map.
        /// </summary>
        public Texture2D DepthMap { get { return this.depthMap; } }

        /// <summary>
        /// Gets the resource content manager.
        /// </summary>
        /// <returns>The content manager.</returns>
        internal ResourceContentManager GetResourceContentManager()
        {
            return this.resMgr;
        }

        /// <summary>
        /// Gets the root node.
        /// </summary>
        public SceneNode RootNode { get { return this.rootNode; } }

        /// <summary>
        /// Gets or sets the sky.
        /// </summary>
        public Sky Sky
        {
            get { return this.sky; }
            set
            {
                // A new sky replaces the old one: the old sun is unregistered and the old sky
                // disposed before the new sun is loaded and registered.
                if (value != null)
                {
                    if (this.sky != null)
                    {
                        this.UnregisterLight(this.sky.Sun);
                        this.sky.Dispose();
                        this.sky = null;
                    }

                    this.sky = value;
                    // The sun is loaded here, and RegisterLight below may load it again once
                    // ContentManager or resMgr is set. Before LoadContent, resMgr and renderQueue
                    // may still be null.
                    this.sky.Sun.LoadContent(this.ContentManager, this.resMgr, this.renderQueue);
                    GameManager.Instance.RenderContext.Sky = this.sky;
                    GameManager.Instance.RenderContext.EnvironmentMap = this.sky.Texture;
                    this.RegisterLight(this.sky.Sun);
                }
                else
                {
                    if (this.sky != null)
                    {
                        // On clearing, the sun's content is unloaded here and again by
                        // UnregisterLight, so UnloadContent must tolerate a second call.
                        this.sky.Sun.UnloadContent(this.renderQueue);
                        this.UnregisterLight(this.sky.Sun);
                        this.sky.Dispose();
                        this.sky = null;
                    }

                    this.sky = value;
                    // The render context's sky is set to null and its environment map cleared, so
                    // no stale sky texture is left in the render context.
                    GameManager.Instance.RenderContext.Sky = value;
                    GameManager.Instance.RenderContext.EnvironmentMap = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the environment texture.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture EnvironmentMap
        {
            get { return GameManager.Instance.RenderContext.EnvironmentMap; }
            set { GameManager.Instance.RenderContext.EnvironmentMap = value; }
        }

        /// <summary>
        /// Gets or sets the color of the ambient.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Color AmbientColor
        {
            get { return GameManager.Instance.RenderContext.AmbientColor; }
            set { GameManager.Instance.RenderContext.AmbientColor = value; }
        }

        /// <summary>
        /// Gets or sets the number of lights per object.
        /// </summary>
        public int LightsPerObjectCount { get { return this.lightsPerObject; } set { this.lightsPerObject = value; } }

        /// <summary>
        /// Gets or sets the light refresh rate.
        /// </summary>
        public int LightRefreshRate { get { return this.lightRefreshRate; } set { this.lightRefreshRate = value; } }

        /// <summary>
        /// Gets or sets the light scale.
        /// </summary>
        public float LightScale
        {
            get { return GameManager.Instance.RenderContext.LightScale; }
            set { GameManager.Instance.RenderContext.LightScale = value; }
        }

        /// <summary>
        /// Gets the post processors.
        /// </summary>
        public PostProcessorManager PostProcessors { get { return this.post; } }

        /// <summary>
        /// Gets the query of all nodes.
        /// </summary>
        public RenderQueue RenderQueue { get { return this.renderQueue; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Scene" /> class.
        /// </summary>
        public Scene()
        {
            // Initialize runs before any other field is set, so it must not depend on post or
            // rootNode.
            this.Initialize();

            // By default we will use view frustum culling on children of the root node.
            this.UseCulling = true;

            this.post = new PostProcessorManager();

            this.rootNode = new SceneNode(this, "RootNode");

            // Set the default bounding box for the root node to be quite big.
            this.rootNode.LocalBoundingBox = new BoundingBox(new Vector3(float.MinValue), new Vector3(float.MaxValue));
        }

        /// <summary>
        /// Renders the depth map.
        /// </summary>
        private void DepthPass()
        {
            try
            {
                var ctx = GameManager.Instance.RenderContext;

                var frustum = ctx.Camera.Frustum;
                var old = ctx.GraphicDevice.DepthStencilBuffer;
                // The Shadow flag is passed here but not in Draw, so this query can gather a
                // different node set than the main colour pass.
                this.Query(ref frustum, this.renderQueue, QueryFlags.Nested | QueryFlags.Shadow, ref Scene.sceneBounds);

                // The depth clip comes from the bounds gathered by the Query just above, so the
                // query must run first or the clip would span stale or empty bounds.
                ctx.DepthClip = MathUtils.GetDepthExtrusion(ref Scene.sceneBounds, ctx.Camera.View);

                var depth = ctx.PopRenderTarget2D(ctx.Viewport.Width, ctx.Viewport.Height, SurfaceFormat.Single);
                {
                    // Each pooled target is handed back by clearing Locked after use; an exception
                    // before that point leaves it locked and the pool cannot reuse it.
                    var state = ctx.PopDepthStencilBuffer(ctx.Viewport.Width, ctx.Viewport.Height, DepthFormat.Depth24Stencil8);
                    ctx.GraphicDevice.DepthStencilBuffer = state.Instance;
                    ctx.GraphicDevice.SetRenderTarget(0, depth.Instance);
                    this.depthMapEffect.Parameters["View"].SetValue(ctx.View);
                    this.depthMapEffect.Parameters["Projection"].SetValue(ctx.Projection);
                    this.depthMapEffect.Parameters["ClipFar"].SetValue(ctx.DepthClip);
                    this.renderQueue.Render(ctx, this.depthMapEffect, "DepthFarNear", RenderStates.Depth, true);

                    // The render target is detached before GetTexture is read, because the device
                    // does not allow reading a target that is still bound.
                    ctx.GraphicDevice.SetRenderTarget(0, null);
                    // The previous depth-stencil buffer is restored so later passes draw against
                    // the back buffer's depth, not the pooled one.
                    ctx.GraphicDevice.DepthStencilBuffer = old;

                    // The depth map stays valid only while the pooled target is not reused; once
                    // Locked is cleared, a later pop may draw over the same texture.
                    this.depthMap = depth.Instance.GetTexture();
                    state.Locked = false;
                }
                depth.Locked = false;
            }
            catch (Exception ex)
            {
                throw new RenderException(ErrorCodes.Render_FailedRenderFeature("Depth map"), ex);
            }
        }

        /// <summary>
        /// The bounds of the queried scene.
        /// </summary>
        internal static BoundingBox sceneBounds;

        /// <summary>
        /// Draws the scene
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public virtual void Draw(GameTime gameTime)
        {
            // Draw
            var ctx = GameManager.Instance.RenderContext;
            // The shared bounds are reset to a zero-sized box at the origin each frame, so the
            // bounds gathered by Query always include the origin.
            Scene.sceneBounds.Min = Scene.sceneBounds.Max = Vector3.Zero;
            // Shadow maps are drawn before BBuffer.Begin so they do not render into the frame's
            // buffer.
            this.ShadowMapPass();
            this.DepthPass();
            ctx.BBuffer.Begin();
            {
                var frustum = GameManager.Instance.RenderContext.Camera.Frustum;
                // This query fills the render queue and widens sceneBounds for this frame; Render
                // below draws only what it gathered.
                this.Query(ref frustum, this.renderQueue, QueryFlags.Nested, ref Scene.sceneBounds);

                // The clear happens after the query but before the sky begins, so the sky is drawn
                // on a cleared target.
                ctx.Clear();
                if (this.UseSky && this.sky != null)
                    this.sky.Begin();

                this.renderQueue.Render(GameManager.Instance.RenderContext);
                // Shadows are applied after the geometry is drawn, because they are blended over
                // the already rendered colour.
                this.ShadowPass();

                // The sky's Query runs inside the buffer's Begin/End pair, but sky.End runs only
                // after BBuffer.End.
                if (this.UseSky && this.sky != null)
                    this.sky.Query();
            }
            ctx.BBuffer.End();

            if (this.UseSky && this.sky != null)
                this.sky.End();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Loads the specified asset by name.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="assetName">Asset name</param>
        /// <returns>Asset</returns>
        public T Load<T>(string assetName)
        {
            try
            {
                return this.ContentManager.Load<T>(assetName);
            }
            catch (Exception ex)
            {
                throw new ContentLoadException("Error on loading " + assetName + " trough scene graph", ex);
            }
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        public virtual void LoadContent()
        {
            // These null checks keep LoadContent repeatable: the resource manager and the render
            // queue are created only once until UnloadContent clears them.
            if (this.resMgr == null)
            {
                this.resMgr = new ResourceContentManager(GameManager.Instance.Game.Services, Elder.Resources.EmbeddedResources.ResourceManagerInstance);
            }

            if (this.renderQueue == null)
            {
                this.renderQueue = new RenderQueue();
            }

            try
            {
                // This effect is loaded from the embedded resource manager, not from
                // ContentManager, so ContentManager.Unload does not release it.
                this.depthMapEffect = this.resMgr.Load<Effect>("windmills/DepthPrepass");
            }
            catch (Exception ex)
            {
                throw new ContentException(ErrorCodes.Content_FailedLoad("Depth map effect"), ex);
            }

            this.post.LoadContent();
            this.rootNode.LoadContent();

            // Lights registered before LoadContent were not loaded by RegisterLight when no
            // manager existed yet, so they are loaded here.
            foreach (var x in this.lights)
                x.LoadContent(this.ContentManager, this.resMgr, this.renderQueue);
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding box.
        /// </summary>
        /// <param name="boundingBox">The bounding box.</param>
        /// <param name="lights">The lights.</param>
        public void Query(BoundingBox boundingBox, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingBox, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding box.
        /// </summary>
        /// <param name="boundingBox">The bounding box.</param>
        /// <param name="lights">The lights.</param>
        public void Query(ref BoundingBox boundingBox, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingBox, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding sphere.
        /// </summary>
        /// <param name="boundingSphere">The bounding sphere.</param>
        /// <param name="lights">The lights.</param>
        public void Query(BoundingSphere boundingSphere, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingSphere, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding sphere.
        /// </summary>
        /// <param name="boundingSphere">The bounding sphere.</param>
        /// <param name="lights">The lights.</param>
        public void Query(ref BoundingSphere boundingSphere, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingSphere, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding frustum.
        /// </summary>
        /// <param name="boundingFrustum">The bounding frustum.</param>
        /// <param name="lights">The lights.</param>
        public void Query(BoundingFrustum boundingFrustum, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingFrustum, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Queries the lights intersecting the specified bounding frustum.
        /// </summary>
        /// <param name="boundingFrustum">The bounding frustum.</param>
        /// <param name="lights">The lights.</param>
        public void Query(ref BoundingFrustum boundingFrustum, List<LightEntity> lights)
        {
            bool intersect;
            for (int i = 0; i < this.lights.Count; i++)
            {
                this.lights[i].Intersects(ref boundingFrustum, out intersect);
                if (intersect) lights.Add(this.lights[i]);
            }
        }

        /// <summary>
        /// Registers the light.
        /// </summary>
        /// <param name="light">The light.</param>
        public void RegisterLight(LightEntity light)
        {
            // Registering the same light twice is ignored, so its content is never loaded twice by
            // this method.
            if (this.lights.Contains(light))
                return;

            // Content is loaded only once a manager exists; otherwise LoadContent loads it later.
            if (this.ContentManager != null || this.resMgr != null)
                light.LoadContent(this.ContentManager, this.resMgr, this.renderQueue);

            this.lights.Add(light);
        }

        /// <summary>
        /// Applies the shadows of the shadow casting lights.
        /// </summary>
        private void ShadowPass()
        {
            // Once the shadow setting is off, neither shadow pass runs again in this scene.
            if (!GameManager.Instance.Settings.Graphic_UseShadows)
            {
                return;
            }
            try
            {
                // The translucent state is turned on before the lights' ApplyShadow calls and off
                // after them. An exception skips the reset and leaves the state on.
                GameManager.Instance.RenderContext.SetRenderState(RenderStates.Translucent, true);
                for (int i = 0; i < this.lights.Count; i++)
                    if (this.lights[i].IsShadowCaster) this.lights[i].ApplyShadow(this);
                GameManager.Instance.RenderContext.SetRenderState(RenderStates.Translucent, false);
            }
            catch (Exception)
            {
                // Any failure here turns shadows off in the shared game settings instead of
                // failing the frame.
                GameManager.Instance.Settings.Graphic_UseShadows = false;
            }
        }

        /// <summary>
        /// Renders the shadows of the shadow casting lights.
        /// </summary>
        private void ShadowMapPass()
        {
            if (!GameManager.Instance.Settings.Graphic_UseShadows)
            {
                return;
            }
            try
            {
                for (int i = 0; i < this.lights.Count; i++)
                    if (this.lights[i].IsShadowCaster) this.lights[i].RenderShadow(this);
            }
            catch (Exception)
            {
                // A failure while drawing shadow maps turns shadows off in the shared settings,
                // and ShadowPass is skipped as well.
                GameManager.Instance.Settings.Graphic_UseShadows = false;
            }
        }

        /// <summary>
        /// Unloads the content.
        /// </summary>
        public virtual void UnloadContent()
        {
            if (this.depthMapEffect != null)
            {
                this.depthMapEffect.Dispose();
                this.depthMapEffect = null;
            }

            // ContentManager must be set before UnloadContent runs; this call has no null check.
            this.ContentManager.Unload();

            this.post.UnloadContent();

            this.rootNode.UnloadContent();
            // The queue is set to null before the light loop below, so the lights receive null in
            // UnloadContent.
            if (this.renderQueue != null)
            {
                this.renderQueue.Dispose();
                this.renderQueue = null;
            }

            if (this.resMgr != null)
            {
                this.resMgr.Unload();
                this.resMgr.Dispose();
                this.resMgr = null;
            }

            foreach (var x in this.lights)
            {
                x.UnloadContent(this.renderQueue);
            }
        }

        /// <summary>
        /// Unregisters the light.
        /// </summary>
        /// <param name="light">The light.</param>
        public void UnregisterLight(LightEntity light)
        {
            if (!this.lights.Contains(light))
                return;
            // Only lights that are registered are unloaded and removed; an unknown light is
            // ignored.
            light.UnloadContent(this.renderQueue);
            this.lights.Remove(light);
        }

        /// <summary>
        /// Updates the scene.
        /// </summary>
        /// <param name="time">Game time</param>
        public virtual void Update(GameTime time)
        {
            // This overload passes the default physics step, which is 1/60 of a second, about
            // 0.0167.
            this.Update(time, DefaultPhysicUpdateRate);
        }

        /// <summary>
        /// Updates the scene.
        /// </summary>
        /// <param name="time">Game time</param>
        /// <param name="physicRefresh">The physics refresh rate.</param>
        public virtual void Update(GameTime time, float physicRefresh)
        {
            this.post.Update(time);
            // Post processors and the sky are updated before the root-node check, so they update
            // even when the method then throws.
            if (this.UseSky && this.Sky != null) this.sky.Update(time);
            if (this.rootNode == null) throw new ArgumentNullException();
            this.rootNode.Update(time);
            // Lights are updated after the node tree, so each light sees this frame's node state.
            for (int i = 0; i < this.lights.Count; i++) this.lights[i].Update(time);
        }

        #region IDebugable interface implementation

        /// <summary>
        /// Debugs the specified debugger.
        /// </summary>
        /// <param name="debugger">The debugger.</param>
        /// <param name="data">The data.</param>
        public virtual void Debug(IDebugger debugger, object data)
        {
            this.rootNode.Debug(debugger, data);
        }

        #endregion IDebugable interface implementation

        #region IDisposable interface implementaion

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public bool IsDisposed { get { return this.isDisposed; } }

        /// <summary>
        /// Perform actual object disposal
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                // isDisposed is set to the result of Disposing; if that returns false, a later
                // Dispose call retries.
                this.isDisposed = this.Disposing();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the scene resources.
        /// </summary>
        /// <returns>Returns true if actual disposal succeed.</returns>
        protected virtual bool Disposing()
        {
            // Each member is set to null after disposal, so running Disposing again does not
            // dispose it twice.
            if (this.rootNode != null)
            {
                this.rootNode.Dispose();
                this.rootNode = null;
            }
            // For a non-null post manager, the is check only tests for null; post is not set to
            // null when it is null.
            if (this.post is IDisposable)
            {
                this.post.Dispose();
                this.post = null;
            }
            if (this.renderQueue != null)
            {
                this.renderQueue.Dispose();
                this.renderQueue = null;
            }
            return true;
        }

        #endregion IDisposable interface implementaion
    }
}
