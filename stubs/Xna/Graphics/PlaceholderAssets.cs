// Part of the XNA 3.1 stand-in (stubs/Xna): blank stand-ins for XNA's own asset types when the art file is missing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class PlaceholderAssets
    {
        internal const int FontCellWidth = 10, FontLineSpacing = 20;

        // A blank instance of the asset type, or null for a type that is not one of XNA's graphics assets.
        internal static object Create(Type type, GraphicsDevice device)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(device, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color, true);
            if (type == typeof(Texture3D)) return new Texture3D(device, 1, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color, true);
            if (type == typeof(TextureCube)) return new TextureCube(device, 1, 1, TextureUsage.None, SurfaceFormat.Color, true);
            if (type == typeof(Effect)) return new Effect(device);
            if (type == typeof(SpriteFont)) return new SpriteFont(FontCellWidth, FontLineSpacing, 0f, null, '?');
            if (type == typeof(Model))
                return new Model(new[] { new ModelBone("Root", 0, Matrix.Identity, null) }, null);
            return null;
        }
    }
}
