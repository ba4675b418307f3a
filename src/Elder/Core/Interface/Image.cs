/*
 * Draws a texture, or its Clip rectangle, stretched over the widget's area, and then lets the base
 * widget draw on top. LoadContent takes the texture from the argument whose key is Texture,
 * loading it through the ContentManager. UnloadContent and Disposing only drop the reference.
 */
using Elder.Core.Geometry;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
    /// <summary>
    /// A widget that draws a texture, or the Clip part of it, over its area (its Size, or the
    /// clip's size when none is given). Key: Texture.
    /// </summary>
    public class Image : WidgetBase
    {
        private Texture2D texture;
        private Rectangle clip;

        public Image(string name, string[] arguments)
            : base(name, arguments)
        {
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Part of the texture to draw; Rectangle.Empty draws all of it.
        /// </summary>
        public Rectangle Clip
        {
            get { return clip; }
            set { clip = value; }
        }

        public override int TypeId
        {
            // The id is the hash of the runtime type name, so each subclass gets its own id.
            // String hashes are not guaranteed to be stable across runtimes.
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }

        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
            {
                string key, value;
                for (int i = 0; i < arguments.Length; i++)
                {
                    // Every argument is checked, so when there are several Texture keys the last
                    // one loaded wins.
                    if (StringUtils.GetKeyValue(arguments[i], out key, out value) && key == "Texture")
                        Texture = contentManager.Load<Texture2D>(value);
                }
            }

            base.LoadContent(contentManager);
        }

        public override void UnloadContent()
        {
            texture = null;
            base.UnloadContent();
        }

        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (!IsVisible)
                return;

            if (texture != null)
            {
                Rectangle source = clip == Rectangle.Empty ? new Rectangle(0, 0, texture.Width, texture.Height) : clip;
                RectangleFP absolute = Absolute;
                // A zero width or height falls back to the source size. A 64×32 texture with no
                // Clip and an area of 128×0 gives a size of 128×32, so the scale below is (2, 1).
                Vector2 size = new Vector2(absolute.Width == 0 ? source.Width : absolute.Width, absolute.Height == 0 ? source.Height : absolute.Height);
                // The origin is the centre of the source and the position is the centre of the
                // area, so rotation turns the image about its middle without moving the area.
                Vector2 origin = new Vector2(source.Width / 2f, source.Height / 2f);
                Vector2 center = new Vector2(absolute.X + size.X / 2f, absolute.Y + size.Y / 2f);

                batch.Draw(texture, (center * scale) + offset, source, GetFaded(Color, alpha), Rotation, origin,
                    size / new Vector2(source.Width, source.Height) * scale, Effects, Layer);
            }

            // base.Draw runs after the texture, so whatever it draws lands over the image.
            base.Draw(batch, scale, offset, alpha);
        }

        protected override bool Disposing()
        {
            texture = null;
            return base.Disposing();
        }
    }
}
