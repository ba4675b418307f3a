using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Elder.Core.Entities;

namespace Elder.Core.Graphic {
    /// <summary>
    /// Describes a game universe and the sun within.  Sky entities do not render
    /// within the same pipeline as other render entities; instead this class
    /// exposes an inteface to the Game for rendering the shader.
    /// </summary>
	public partial class Sky : IDisposable {
		#region Fields
		private Effect m_effect;
		private SkyFlags m_flags;
		private SkyType m_type;
		private DirectionalLightEntity m_sun;
		private Flare m_flare;
		private Texture m_texCube;

		private VertexDeclaration m_vertexDecl;
		private VertexPositionTexture[] m_verticies;
		private int m_numVerticies;

		private short[] m_indicies;
		private int m_numIndicies;
		private bool m_clampAlpha;

        private ResourceContentManager m_contentManager;

        [NonSerialized]
        private bool m_disposed;
		#endregion

		#region Construction
		public Sky() {
			m_flags = SkyFlags.Default;
			// The sun starts facing forward with white diffuse and specular at full intensity.
			m_sun = new DirectionalLightEntity(Vector3.Forward, Color.White, Color.White, 1f);
			m_clampAlpha = true;

			SetupVerts();
			// The sun is marked global after the geometry is built so it lights the whole scene
			// rather than a local region.
			m_sun.IsGlobal = true;
		}
		#endregion

		#region Properties

		/// <summary>
		/// When set to true, alpha values will constrainted to the range [0.0, 1.0].
		/// </summary>
		public bool ClampAlpha { 
			get { return m_clampAlpha; }
			set {
				m_clampAlpha = value;
				// This dereferences the effect, so setting the value before an effect is assigned
				// throws; the technique names must exist in the loaded effect.
				m_effect.CurrentTechnique = m_effect.Techniques[m_clampAlpha ? "Textured_Clamped" : "Textured_NonClamped"];
			}
		}
		/// <summary>
		/// Gets or sets the ambient color.
		/// </summary>
		public Color AmbientColor {
			// Ambient and fog values are stored in the shared render context, so every sky changes
			// the same global state.
			get { return GameManager.Instance.RenderContext.AmbientColor; }
			set { GameManager.Instance.RenderContext.AmbientColor = value; }
		}

		/// <summary>
		/// Gets or sets our combined bit-flag composition
        /// <seealso cref="SkyFlags"/> for more information on this enumeration
		/// </summary>
		public SkyFlags Flags {
			get { return m_flags; }
			set { m_flags = value; }
		}

		
		/// <summary>
		/// Gets or sets the fog color.
		/// </summary>
        public Color FogColor {
			get { return GameManager.Instance.RenderContext.FogColor; }
			set { GameManager.Instance.RenderContext.FogColor = value; }
		}
		/// <summary>
		/// Gets or sets the fog density.
		/// </summary>
		public float FogDensity {
			get { return GameManager.Instance.RenderContext.FogDensity; }
			set { GameManager.Instance.RenderContext.FogDensity = value; }
		}

		/// <summary>
		/// Gets or sets our directional light (Sun).
		/// </summary>
		public DirectionalLightEntity Sun {
			get { return m_sun; }
			set { m_sun = value; }
		}

        /// <summary>
        /// Gets or sets our suns diffuse lighting.
        /// </summary>
        public Color SunDiffuse
        {
            get { return m_sun.Diffuse; }
            set { m_sun.Diffuse = value; }
        }

        /// <summary>
		/// Gets or sets our suns direction.
		/// </summary>
		public Vector3 SunDirection {
			get { return m_sun.Direction; }
			set {
				// The flare is optional; when present it is kept pointing the same way as the sun.
				if(m_flare != null)
					m_flare.Direction = value;
				m_sun.Direction = value;
			}
		}

		/// <summary>
		/// Gets or sets our suns intensity
		/// </summary>
		public float SunIntensity {
			get { return m_sun.Intensity; }
			set { m_sun.Intensity = value; }
		}

        /// <summary>
        /// Gets or sets our suns specular lighting.
        /// </summary>
        public Color SunSpecular
        {
            get { return m_sun.Specular; }
            set { m_sun.Specular = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether we use fog (and therefore
		/// if our fog is rendered for out frustum).  Set to false to disable
		/// fog completely.
		/// </summary>
		public bool UseFog {
			get { return (m_flags & SkyFlags.UseFog) != SkyFlags.None; }
			set {
				// Clearing the bit is harmless when it is already clear, so only setting is
				// guarded.
				if(value == false)
					m_flags &= ~SkyFlags.UseFog;
				else if(!UseFog)
					m_flags |= SkyFlags.UseFog;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether we use light flares
		/// </summary>
		public bool UseFlares {
			get { return (m_flags & SkyFlags.UseFlares) != SkyFlags.None; }
			set {
				// Each branch changes the flags only when the state actually differs, so assigning
				// the current value is a no-op.
				if(value == true && !UseFlares)
					m_flags |= SkyFlags.UseFlares;
				else if(value == false && UseFlares)
					m_flags &= ~SkyFlags.UseFlares;
			}
		}
		/// <summary>
		/// Gets or sets our real-time mode.
		/// </summary>
		public bool UseRealTime {
			get { return (m_flags & SkyFlags.UseRealTime) != SkyFlags.None; }
			set {
				if(value == false)
					m_flags &= ~SkyFlags.UseRealTime;
				else if(!UseRealTime)
					m_flags |= SkyFlags.UseRealTime;
			}
		}

		/// <summary>
		/// Gets or sets our texture buffer.
		/// </summary>
		public Texture Texture
		{
			get { return m_texCube; }
			set { m_texCube = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Called before any sky rendering occurs.
		/// </summary>
		public void Begin() {
			//render out the sky box!
			if(m_type == SkyType.Scatter)
				throw new Exception("Scatter skies are not implemented yet");
			if(m_type == SkyType.Sphere)
				throw new Exception("Sphere skies are not implemented yet");
			if(m_type == SkyType.Dome)
				throw new Exception("Dome skies are not implemented yet");
			// Only a box sky draws; any other type that is not one of the three rejected above
			// returns without touching render state.
			if(m_type != SkyType.Box)
				return;

			RenderContext rc = GameManager.Instance.RenderContext;

			// The sky box render state is switched on only around this draw and switched back off
			// after it, so an exception between these calls leaves it on.
			rc.SetRenderState(RenderStates.SkyBox, true);
			rc.GraphicDevice.VertexDeclaration = m_vertexDecl;
			m_effect.Parameters["g_vSunColor"].SetValue(Color.White.ToVector4());
			m_effect.Parameters["g_texture"].SetValue(Texture);
			m_effect.Parameters["g_fIntensity"].SetValue(1f);
            // The view matrix goes into g_viewdir and only the projection into
            // g_matWorldViewProjection, so the shader receives no world transform from this call.
            m_effect.Parameters["g_viewdir"].SetValue(rc.View);
			m_effect.Parameters["g_matWorldViewProjection"].SetValue(rc.Projection);
			// The effect and its first pass must both be begun before drawing and ended in reverse
			// order afterwards.
			m_effect.Begin();
			m_effect.CurrentTechnique.Passes[0].Begin();
			// The primitive count is the index count over three for a triangle list; for example
			// 36 indices draw 12 triangles, and indices not filling a whole triangle are dropped.
			rc.GraphicDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
				PrimitiveType.TriangleList,
				m_verticies,
				0,
				m_numVerticies,
				m_indicies,
				0,
				m_numIndicies / 3);
			m_effect.CurrentTechnique.Passes[0].End();
			m_effect.End();
			rc.SetRenderState(RenderStates.SkyBox, false);
		}

		/// <summary>
		/// Called after all sky rendering occurs.
		/// </summary>
		public void End() {
			// Flares draw only when both enabled and created, so enabling them without a flare
			// object does nothing.
			if(UseFlares)
				if(m_flare != null)
					m_flare.Draw();
		}

		/// <summary>
		/// Runs the occlusion test of the sun flare.
		/// </summary>
		public void Query() {
			// The occlusion test follows the same enablement rule as flare drawing.
			if(UseFlares)
				if(m_flare != null)
                    m_flare.Occlude();
		}
		/// <summary>
		/// Updates the sky.
		/// </summary>
		public void Update(GameTime gameTime)
		{
		}
		#endregion

		#region IDisposable Members

        /// <summary>
        /// Gets a value indicating if my object has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return m_disposed; }
        }
        /// <summary>
        /// Disposes of my object instance.
        /// </summary>
		public void Dispose() {
			if(!m_disposed) {
                // Disposal is recorded only when Disposing reports success, so a false return lets
                // a later Dispose call try again.
                m_disposed = Disposing();
			}
			// Finalization is suppressed even when the instance was already disposed.
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Disposing
        /// <summary>
        /// Overridable - Disposing method called when my objects is about to be disposed.
        /// </summary>
        protected virtual bool Disposing()
        {
            // The effect is cleared even when it was already null, so a second pass through here
            // does nothing more.
            if (m_effect != null)
                m_effect.Dispose();
            m_effect = null;
            if (m_contentManager != null)
            {
                // Content is unloaded before the manager itself is disposed, and the field is
                // cleared so it is never released twice.
                m_contentManager.Unload();
                m_contentManager.Dispose();
                m_contentManager = null;
            }
            return true;
        }
        #endregion
    }
}
