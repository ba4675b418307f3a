using Elder.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Graphic {
    /// <summary>
    /// The sky's box geometry and its reading from content.
    /// </summary>
	public partial class Sky {
		/// <summary>
		/// Fills the box: eight corners around the eye and its twelve inward-facing triangles.
		/// </summary>
		private void SetupVerts() {
			m_verticies = new VertexPositionTexture[8];
			for(int i = 0; i < 8; i++) {
				Vector3 corner = new Vector3((i & 1) != 0 ? 1f : -1f, (i & 2) != 0 ? 1f : -1f, (i & 4) != 0 ? 1f : -1f);
				m_verticies[i] = new VertexPositionTexture(corner, new Vector2((i & 1), (i & 2) >> 1));
			}
			m_numVerticies = m_verticies.Length;

			m_indicies = new short[] {
				0, 2, 1, 1, 2, 3,	// -Z
				4, 5, 6, 5, 7, 6,	// +Z
				0, 1, 4, 1, 5, 4,	// -Y
				2, 6, 3, 3, 6, 7,	// +Y
				0, 4, 2, 2, 4, 6,	// -X
				1, 3, 5, 3, 7, 5,	// +X
			};
			m_numIndicies = m_indicies.Length;
		}

		/// <summary>
		/// Reads the asset data (type, flags, cube texture, sun, optional flare), then loads the
		/// sky effect from the engine's resources.
		/// </summary>
		public void Load(ContentReader reader) {
			m_type = (SkyType)reader.ReadInt32();
			m_flags = (SkyFlags)reader.ReadInt32();
			m_texCube = reader.ReadExternalReference<TextureCube>();
			m_sun.Direction = reader.ReadVector3();
			m_sun.Diffuse = reader.ReadColor();
			m_sun.Specular = reader.ReadColor();
			m_sun.Intensity = reader.ReadSingle();
			if(reader.ReadBoolean())
				m_flare = reader.ReadRawObject<Flare>();
			if(m_flare != null)
				m_flare.Direction = m_sun.Direction;

			GraphicsDevice device = GameManager.Instance.RenderContext.GraphicDevice;
			m_vertexDecl = new VertexDeclaration(device, VertexPositionTexture.VertexElements);
			m_contentManager = new ResourceContentManager(GameManager.Instance.Game.Services, EmbeddedResources.ResourceManagerInstance);
			m_effect = m_contentManager.Load<Effect>("Effects/Sky");
			ClampAlpha = m_clampAlpha;
		}
	}
}
