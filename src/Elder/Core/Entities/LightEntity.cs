using Elder.Core.SceneGraph;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Entities
{
    /// <summary>
    /// Base of the scene's lights; a global light reaches everything, another one what its bounds
    /// touch.
    /// </summary>
    public abstract class LightEntity : EntityBase
    {
        private Color diffuse = Color.White;
        private Color specular = Color.White;
        private float intensity = 1f;

        public abstract LightType Type { get; }

        public virtual Vector3 Direction { get; set; }

        public virtual float FallOff { get; set; }

        public Color Diffuse
        {
            get { return diffuse; }
            set { diffuse = value; }
        }

        public Color Specular
        {
            get { return specular; }
            set { specular = value; }
        }

        public float Intensity
        {
            get { return intensity; }
            set { intensity = value; }
        }

        /// <summary>
        /// Gets or sets whether the light reaches the whole scene.
        /// </summary>
        public bool IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets whether the light draws shadows (RenderShadow, then ApplyShadow).
        /// </summary>
        public bool IsShadowCaster { get; set; }

        /// <summary>
        /// Draws the shadow map of the scene.
        /// </summary>
        public virtual void RenderShadow(Scene scene)
        {
        }

        /// <summary>
        /// Blends the shadows over the drawn scene.
        /// </summary>
        public virtual void ApplyShadow(Scene scene)
        {
        }

        public void Intersects(ref BoundingBox boundingBox, out bool result)
        {
            result = IsGlobal || WorldBounds().Intersects(boundingBox);
        }

        public void Intersects(ref BoundingSphere boundingSphere, out bool result)
        {
            result = IsGlobal || WorldBounds().Intersects(boundingSphere);
        }

        public void Intersects(ref BoundingFrustum boundingFrustum, out bool result)
        {
            result = IsGlobal || boundingFrustum.Intersects(WorldBounds());
        }

        private BoundingBox WorldBounds()
        {
            BoundingBox box = BoundingBox;
            Matrix world = Local * World;
            return Elder.Core.Helper.MathUtils.Transform(ref box, ref world);
        }
    }
}
