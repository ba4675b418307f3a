using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// The surface of a model's mesh part, carried as the part's Tag and read by the MaterialReader.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Gets or sets how the surface takes part in shadows and collision.
        /// </summary>
        public MaterialFlags Flags { get; set; }

        /// <summary>
        /// Reads the asset data: the flags.
        /// </summary>
        public void Read(ContentReader reader)
        {
            Flags = (MaterialFlags)reader.ReadInt32();
        }
    }
}
