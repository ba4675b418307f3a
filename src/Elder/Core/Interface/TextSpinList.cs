/*
 * Shows a list of strings as a spinning selector in which item colour, size and visibility come
 * from the base spin list for each index. LoadContent loads the font, copies alignment and colour
 * onto it, and fills the items while adding one matching entry to ItemStates per item. Draw
 * recomputes the item size from the current strings on every frame and lays the items out through
 * the base class's positioning helpers. UnloadContent and Disposing both release the font, and
 * Disposing also drops the item collection.
 */
using System;
using Elder.Core;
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
    public partial class TextSpinList : SpinListBase
    {
        #region Member Variables

        private Font m_pFont;
        /// <summary>
        /// Width is the widest item and height one font line; it stays zero until CalculateWidth
        /// runs, which Draw does on every frame that has a font.
        /// </summary>
        private Point m_pItemSize;
        private StringCollection m_pItems;

        #endregion Member Variables

        #region Constructor(s)

        public TextSpinList(String name, String[] arguments)
            : this(name, arguments, null, null)
        {
        }

        public TextSpinList(String name, String[] arguments, ActionCallback actionCallback)
            : this(name, arguments, actionCallback, null)
        {
        }

        public TextSpinList(String name, String[] arguments, ActionCallback actionCallback, ActionCallback selectCallback)
            : base(name, arguments, actionCallback, selectCallback)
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

        public Font Font
        {
            get { return m_pFont; }
            set { m_pFont = value; }
        }

        #endregion Public Property(ies)

        #region Public Method(s)

        /// <summary>
        /// Needs a loaded font. Items measuring 40, 64 and 52 give a width of 64; an empty list
        /// gives width 0, with the height still one line.
        /// </summary>
        public void CalculateWidth()
        {
            m_pItemSize.X = 0;
            m_pItemSize.Y = m_pFont.LineHeight;

            for (Int32 i = 0; i < m_pItems.Count; ++i)
            {
                m_pItemSize.X = Math.Max(m_pItemSize.X, m_pFont.MeasureString(m_pItems[i]));
            }
        }

        #endregion Public Method(s)

        #region SpinListBase Overrides

        #region Property(ies)

        public override Int32 Count
        {
            get { return m_pItems.Count; }
        }

        /// <summary>
        /// Returns the size from the last CalculateWidth call, so it can lag behind item changes
        /// made since the last draw.
        /// </summary>
        public override Point ItemSize
        {
            get { return m_pItemSize; }
        }

        /// <summary>
        /// Derived from the class name alone, so every TextSpinList shares one id.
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
                                // Every empty piece is skipped, whether from a trailing separator
                                // or a doubled one, e.g. "Low||High|" yields just Low and High.
                                if (String.IsNullOrEmpty(l_sItems[j]))
                                    continue;

                                m_pItems.Add(l_sItems[j]);
                                // One state per added item keeps ItemStates index-aligned with the
                                // strings.
                                ItemStates.Add(ItemFlags.None);
                            }
                        }
                    }
                }

                // Alignment and colour are stored on the font itself because Draw reads the
                // alignment back from the font.
                if (m_pFont != null)
                {
                    m_pFont.Alignment = l_aAlignment;
                    m_pFont.Color = Color;
                }
            }

            base.LoadContent(contentManager);
        }

        /// <summary>
        /// Draws the items one line each, spun so the selected one is at the centre.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, Byte alpha)
        {
            if (!IsVisible)
                return;

            // The base background and the selection indicator are drawn before any item text.
            PreDraw(batch, scale, offset, alpha);
            DrawIndicator(batch, scale, offset, alpha);

            if (m_pFont != null)
            {
                CalculateWidth();

                // The font's alignment passes through the base's item-alignment rule, and vertical
                // centring is added to each item when it is drawn.
                TextAlignmentFlags alignment = GetItemAlignment(m_pFont.Alignment);
                Vector2 position = GetFirstItemPosition(alignment);

                for (Int32 i = 0; i < m_pItems.Count; ++i)
                {
                    Color color;
                    Single size;
                    // Colour and scale come per index from the base, so items away from the
                    // selection can look different.
                    GetItemLook(i, out color, out size);

                    if (IsItemVisible(i))
                        m_pFont.Draw(batch, m_pItems[i], position, alignment | TextAlignmentFlags.CenterVertical, GetFaded(color, alpha), scale, offset, size);

                    // The position advances for every item, visible or not, so each index keeps
                    // its own slot in the spin.
                    position = GetNextItemPosition(position);
                }
            }

            base.Draw(batch, scale, offset, alpha);
        }

        public override void UnloadContent()
        {
            // Clearing avoids doubling the argument items when LoadContent runs again.
            m_pItems.Clear();

            if (m_pFont != null)
            {
                m_pFont.Dispose();
                m_pFont = null;
            }

            base.UnloadContent();
        }

        #endregion Method(s)

        #region WidgetBase Overrides

        #region Method(s)

        /// <summary>
        /// Releases the font, then drops each string and the collection itself before base
        /// disposal, returning the base result unchanged.
        /// </summary>
        protected override Boolean Disposing()
        {
            if (m_pFont != null)
            {
                m_pFont.Dispose();
                m_pFont = null;
            }

            for (Int32 i = 0; i < m_pItems.Count; ++i)
            {
                m_pItems[i] = null;
            }

            m_pItems = null;

            return base.Disposing();
        }

        #endregion Method(s)

        #endregion WidgetBase Overrides

        #endregion SpinListBase Overrides
    }
}

/* File: TextSpinList.cs */
