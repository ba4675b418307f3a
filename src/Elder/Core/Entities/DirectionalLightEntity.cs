/*
 * Describes a directional light. Colours and intensity are stored as given, the reported type is
 * always Directional, and the direction is kept only as a unit vector.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Entities
{
    /// <summary>
    /// A light shining from one direction, as the sky's sun.
    /// </summary>
    public class DirectionalLightEntity : LightEntity
    {
        private Vector3 direction;

        public DirectionalLightEntity(Vector3 direction, Color diffuse, Color specular, float intensity)
        {
            Direction = direction;
            Diffuse = diffuse;
            Specular = specular;
            Intensity = intensity;
        }

        public override Vector3 Direction
        {
            get { return direction; }
            // Normalizing on every set means (0, -2, 0) is stored as (0, -1, 0). A zero vector has
            // no length to divide by and yields NaN components.
            set { Vector3.Normalize(ref value, out direction); }
        }

        public override LightType Type
        {
            get { return LightType.Directional; }
        }
    }
}
