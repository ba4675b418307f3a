/*
 * Shows a fixed list of strings as a vertical column, one line per item, with the selected item
 * coloured differently from the rest. LoadContent reads key-value arguments to load the font, pick
 * an alignment and fill the item collection, then hands over to the base list. Draw stacks the
 * items from the text origin downward by the font's line height. UnloadContent empties the items
 * and releases the font, so a later LoadContent can rebuild both from the same arguments. Item
 * count and row height come from the collection and the font.
 */
using System;
using Elder.Core.Collections;
using Elder.Core.Geometry;
using Elder.Core.Graphic;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
    /// <summary>
    /// A widget that draws a list of text strings that can be scrolled
    /// through.
    /// </summary>
    public class TextList : ListBase
    {
        #region Member Variables

        /// <summary>
        /// Default alignment used until LoadContent replaces it; Draw only honours its horizontal
        /// bits.
        /// </summary>
        private TextAlignmentFlags m_kTextAlignment = TextAlignmentFlags.Left | TextAlignmentFlags.CenterVertical;
        private Font m_pFont;
        /// <summary>
        /// Owned by the widget: UnloadContent clears it, and the Items setter swaps in a different
        /// collection outright.
        /// </summary>
        private StringCollection m_pItems;

        #endregion Member Variables

        #region Constructor(s)

        public TextList(String name, String[] arguments)
            : this(name, arguments, null)
        {
        }

        public TextList(String name, String[] arguments, ActionCallback actionCallback)
            : base(name, arguments, actionCallback)
        {
            m_pItems = new StringCollection();
        }

        #endregion Constructor(s)

        #region Public Property(ies)

        public StringCollection Items
        {
            get { return m_pItems; }
            set { m_pItems = value; }
        }

        public TextAlignmentFlags TextAlignment
        {
            get { return m_kTextAlignment; }
            set { m_kTextAlignment = value; }
        }

        public Font Font
        {
            get { return m_pFont; }
            set { m_pFont = value; }
        }

        #endregion Public Property(ies)

        #region ListBase Overrides

        #region Property(ies)

        public override Int32 Count
        {
            get { return m_pItems.Count; }
        }

        /// <summary>
        /// Each row spans the widget's full absolute width and one font line in height, e.g. a
        /// 200-wide widget with a 24-pixel line gives 200 by 24; a font must be loaded before this
        /// is read, since its line height is used directly.
        /// </summary>
        public override Point ItemSize
        {
            get {
                var itemSize = Point.Zero;

                itemSize.X = (int)Absolute.Width;
                itemSize.Y = m_pFont.LineHeight;

                return itemSize;
            }
        }

        /// <summary>
        /// Derived from the class name alone, so every TextList shares one id while a subclass gets
        /// its own.
        /// </summary>
        public override Int32 TypeId
        {
            get { return GetType().Name.GetHashCode(); }
        }

        public override String TypeName
        {
            get { return GetType().Name; }
        }

        #endregion Property(ies)

        #region Method(s)

        public override void LoadContent(ContentManager contentManager)
        {
            TextAlignmentFlags l_aAlignment = TextAlignmentFlags.None;

            // Process the arguments
            if (arguments != null && arguments.Length > 0)
            {
                // Loop through the arguments given
                for (Int32 i = 0; i < arguments.Length; ++i)
                {
                    String l_sKey;
                    String l_sValue;

                    // Arguments that do not parse as a key and a value are skipped without error.
                    if (StringUtils.GetKeyValue(arguments[i], out l_sKey, out l_sValue))
                    {
                        if (l_sKey == Library.Font)
                        {
                            // Load the font
                            Font = contentManager.Load<Font>(l_sValue);
                        }
                        else if (l_sKey == Library.Color)
                        {
                            StringUtils.ToColor(l_sValue, ' ');
                        }
                        else if (l_sKey == Library.TextAlignment)
                        {
                            l_aAlignment = StringUtils.ToTextAlignment(l_sValue, ' ');
                        }
                        else if (l_sKey == Library.Items)
                        {
                            // List items
                            var l_sItems = l_sValue.Split(new Char[] { '|' });

                            for (Int32 j = 0; j < l_sItems.Length; ++j)
                            {
                                // Splitting on '|' leaves an empty last piece when the value ends
                                // with a separator, e.g. "Start|Options|" gives three pieces; only
                                // that final empty piece is dropped, while empty pieces in the
                                // middle stay as blank rows.
                                if (String.IsNullOrEmpty(l_sItems[j]) && j == l_sItems.Length - 1)
                                    continue;

                                // Items are appended, so entries already in the collection stay
                                // ahead of them.
                                m_pItems.Add(l_sItems[j]);
                            }
                        }
                    }
                }

                // Alignment is applied only when a font argument loaded a font; without one the
                // default alignment is kept.
                if (m_pFont != null)
                {
                    TextAlignment = l_aAlignment;
                    Color = Color;
                }
            }

            // Execute base method
            base.LoadContent(contentManager);
        }

        /// <summary>
        /// Draws the items one line each from the top, the selected one in the active colour.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, Byte alpha)
        {
            if (!IsVisible)
                return;

            if (m_pFont != null)
            {
                // Vertical bits are masked off because rows are placed top-down by line height
                // rather than aligned vertically.
                TextAlignmentFlags alignment = m_kTextAlignment & (TextAlignmentFlags.Left | TextAlignmentFlags.Right | TextAlignmentFlags.CenterHorizontal);
                Vector2 position = GetTextOrigin(alignment);

                // With a 20-pixel line height, items 0, 1 and 2 land at the origin's Y, Y+20 and
                // Y+40; the row whose index equals Selected gets ActiveColor, all others
                // InactiveColor, each faded by alpha.
                for (Int32 i = 0; i < m_pItems.Count; ++i)
                {
                    m_pFont.Draw(batch, m_pItems[i], position, alignment, GetFaded(i == Selected ? ActiveColor : InactiveColor, alpha), scale, offset, 1f);
                    position.Y += m_pFont.LineHeight;
                }
            }

            base.Draw(batch, scale, offset, alpha);
        }

        public override void UnloadContent()
        {
            // Clearing here keeps a later LoadContent from appending the argument items a second
            // time.
            m_pItems.Clear();

            if (m_pFont != null)
            {
                // The font is disposed and released, so Font and ItemSize need a fresh LoadContent
                // before use.
                m_pFont.Dispose();
                m_pFont = null;
            }

            base.UnloadContent();
        }

        #endregion Method(s)

        #endregion ListBase Overrides
    }
}

/* File: TextList.cs */
