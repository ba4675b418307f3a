// Part of the XNA 3.1 stand-in (stubs/Xna): SpriteBatch (checks its Begin/End pairing, draws nothing) and SpriteFont.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteBatch : GraphicsResource
    {
        private bool inBatch;

        public SpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            Texture.CheckDevice(graphicsDevice);
        }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) => Begin(blendMode, sortMode, stateMode, Matrix.Identity);

        /// <summary>
        /// The blend, sort and save-state modes and the transform are ignored here; only the
        /// Begin/End pairing is enforced, whereas XNA applies them when it draws the batch.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
        {
            ThrowIfDisposed();
            if (inBatch) throw new InvalidOperationException("End must be called before Begin can be called again.");
            inBatch = true;
        }

        /// <summary>
        /// End only clears the flag. In XNA, End draws the sprites queued since Begin and, with
        /// SaveStateMode.SaveState, restores the device state.
        /// </summary>
        public void End()
        {
            ThrowIfDisposed();
            if (!inBatch) throw new InvalidOperationException("Begin must be called before End.");
            inBatch = false;
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) => CheckDraw(texture);

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) => CheckDraw(texture);

        /// <summary>
        /// No character of text is checked against the font here. XNA throws ArgumentException for
        /// a character the font lacks when DefaultCharacter is null.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            if (spriteFont == null) throw new ArgumentNullException(nameof(spriteFont));
            if (text == null) throw new ArgumentNullException(nameof(text));
            CheckBatch();
        }

        private void CheckDraw(Texture2D texture)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            CheckBatch();
        }

        private void CheckBatch()
        {
            ThrowIfDisposed();
            if (!inBatch) throw new InvalidOperationException("Begin must be called before Draw.");
        }
    }

    // Without glyph data each character takes a fixed cell: CellWidth wide plus Spacing, LineSpacing high.
    public sealed class SpriteFont
    {
        private readonly ReadOnlyCollection<char> characters;

        internal SpriteFont(int cellWidth, int lineSpacing, float spacing, IList<char> characters, char? defaultCharacter)
        {
            CellWidth = cellWidth;
            LineSpacing = lineSpacing;
            Spacing = spacing;
            this.characters = new ReadOnlyCollection<char>(characters ?? new char[0]);
            DefaultCharacter = defaultCharacter;
        }

        internal int CellWidth { get; }
        public char? DefaultCharacter { get; set; }
        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            if (text.Length == 0) return new Vector2(0f, 0f);
            float widest = 0f;
            int lines = 1, column = 0;
            foreach (char c in text)
            {
                if (c == '\r') continue;
                if (c == '\n') { widest = Math.Max(widest, LineWidth(column)); column = 0; lines++; continue; }
                column++;
            }
            widest = Math.Max(widest, LineWidth(column));
            return new Vector2(widest, lines * LineSpacing);
        }

        private float LineWidth(int count) => count == 0 ? 0f : count * CellWidth + (count - 1) * Spacing;
    }
}
