using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Graphic
{
    /// <summary>
    /// Bitmap font of the widgets, read by Elder.Core.Pipeline.FontReader: line height, spacing
    /// between characters, the width of characters without a glyph, the glyph texture (an
    /// external reference) and the glyphs (character and its rectangle in the texture).
    /// </summary>
    public class Font : IDisposable
    {
        private int lineHeight;
        private int spacing;
        private int defaultWidth;
        private Texture2D texture;
        private Dictionary<char, Rectangle> glyphs = new Dictionary<char, Rectangle>();
        private TextAlignmentFlags alignment;
        private Color color = Color.White;

        public int LineHeight
        {
            get { return lineHeight; }
        }

        public TextAlignmentFlags Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public void Load(ContentReader reader)
        {
            lineHeight = reader.ReadInt32();
            spacing = reader.ReadInt32();
            defaultWidth = reader.ReadInt32();
            texture = reader.ReadExternalReference<Texture2D>();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                char character = reader.ReadChar();
                glyphs[character] = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            }
        }

        private Rectangle GetGlyph(char character)
        {
            Rectangle glyph;
            if (glyphs.TryGetValue(character, out glyph))
                return glyph;
            return new Rectangle(0, 0, defaultWidth, lineHeight);
        }

        /// <summary>
        /// Width of the text in pixels.
        /// </summary>
        public int MeasureString(string text)
        {
            int width = 0;
            if (string.IsNullOrEmpty(text))
                return width;

            for (int i = 0; i < text.Length; i++)
                width += GetGlyph(text[i]).Width + spacing;
            return width - spacing;
        }

        /// <summary>
        /// Width of the formatted text in pixels.
        /// </summary>
        public int MeasureString(string format, params object[] args)
        {
            return MeasureString(args.Length == 0 ? format : string.Format(format, args));
        }

        /// <summary>
        /// Draws one line of text aligned at position (Left/Top: position is the top left corner,
        /// CenterHorizontal/CenterVertical: its centre, Right/Bottom: its right or bottom edge),
        /// drawn at position * scale + offset and sized by scale * size around that point.
        /// </summary>
        public void Draw(SpriteBatch batch, string text, Vector2 position, TextAlignmentFlags alignment, Color color, Vector2 scale, Vector2 offset, float size)
        {
            if (string.IsNullOrEmpty(text))
                return;

            Vector2 local = Vector2.Zero;
            if ((alignment & TextAlignmentFlags.Right) != 0)
                local.X = -MeasureString(text);
            else if ((alignment & (TextAlignmentFlags.CenterHorizontal | TextAlignmentFlags.BlockCenter)) != 0)
                local.X = -MeasureString(text) / 2f;

            if ((alignment & TextAlignmentFlags.Bottom) != 0)
                local.Y = -lineHeight;
            else if ((alignment & (TextAlignmentFlags.CenterVertical | TextAlignmentFlags.BlockCenter)) != 0)
                local.Y = -lineHeight / 2f;

            Vector2 anchor = (position * scale) + offset;
            Vector2 glyphScale = scale * size;
            for (int i = 0; i < text.Length; i++)
            {
                Rectangle glyph = GetGlyph(text[i]);
                if (texture != null)
                    batch.Draw(texture, anchor + local * glyphScale, glyph, color, 0f, Vector2.Zero, glyphScale, SpriteEffects.None, 0f);
                local.X += glyph.Width + spacing;
            }
        }

        public void Dispose()
        {
            // The texture belongs to the ContentManager that loaded the font, which also hands the
            // same font to every widget that loads it, so nothing is released here.
            GC.SuppressFinalize(this);
        }
    }
}
