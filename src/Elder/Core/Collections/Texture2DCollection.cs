using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Collections
{
    /// <summary>
    /// A list of textures.
    /// </summary>
    public class Texture2DCollection : Collection<Texture2D>
    {
    }
}
