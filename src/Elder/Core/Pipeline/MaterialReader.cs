/*
 * Read ignores the passed instance, always creates a new Material and lets it read its own data
 * from the content stream.
 */
namespace Elder.Core.Pipeline
{
  using Elder.Core.Graphic;
  using Microsoft.Xna.Framework.Content;

  public class MaterialReader : ContentTypeReader<Material>
  {
    protected override Material Read(ContentReader reader, Material instance)
    {
      Material material;
      material = new Material();
      material.Read(reader);
      return material;
    }

    public MaterialReader()
    {
    }
  }
}
