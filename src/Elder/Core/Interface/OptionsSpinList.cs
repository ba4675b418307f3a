/*
 * Keeps a spin list of named items, each with an optional array of text choices and the index of
 * its chosen one, held in three lists that line up by position. LoadContent fills them from
 * key=value arguments and sets the font, alignment, colour and the framing text. DecrementOption
 * and IncrementOption step the selected item's choice, raise OnChange and play a sound. GetValue,
 * GetValueIndex, SetInitial and SetOptions find items by name to read or change their choices.
 * Draw writes each item's name and current choice.
 */
#region

using System;
using System.Collections.Generic;
using App.Security;
using Elder.Core.Audio;
using Elder.Core.Collections;
using Elder.Core.Graphic;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Elder.Core.Interface
{
    public partial class OptionsSpinList : SpinListBase
    {
        /// <summary>
        /// Set by the "font" argument in LoadContent. Draw skips all text while it is null, but
        /// CalculateWidth reads it with no check, so call that only once a font is loaded.
        /// </summary>
        private Font font;

        /// <summary>
        /// Width of the widest item name and the font's line height, rebuilt by CalculateWidth on
        /// each Draw and returned by ItemSize.
        /// </summary>
        private Point itemSize;

        /// <summary>
        /// Item names, one per item; index i here matches index i in options, selectedIndex and the
        /// base's ItemStates.
        /// </summary>
        private StringCollection itemsToShow;

        /// <summary>
        /// Choice array for each item, or null for an item that shows its name alone.
        /// </summary>
        private List<string[]> options;

        /// <summary>
        /// Chosen index for each item: 0 after loading for items with choices, -1 for items
        /// without.
        /// </summary>
        private IntCollection selectedIndex;

        /// <summary>
        /// Receives the item's position in the list and its new choice index.
        /// </summary>
        public delegate void ChangeCallback(int item, int choice);

        /// <summary>
        ///   This event is raised every time someone changes the selected index.
        /// </summary>
        public event ChangeCallback OnChange;

        /// <summary>
        /// When true, only the selected item gets PreChoise and PostChoise around its choice.
        /// </summary>
        private bool useChoicesOnlyOnSelected;

        /// <summary>
        /// Text put before and after the shown choice; a null adds nothing when concatenated.
        /// </summary>
        private string preChoise, postChoise = null;

        #region Constructor

        /// <summary>
        /// Every shorter constructor passes null for the callbacks it lacks and ends in the full
        /// one.
        /// </summary>
        public OptionsSpinList(string name, string[] arguments) : this(name, arguments, null, null, null)
        {
        }

        public OptionsSpinList(string name, string[] arguments, ActionCallback actionCallback)
            : this(name, arguments, actionCallback, null, null)
        {
        }

        public OptionsSpinList(string name, string[] arguments, ActionCallback actionCallback,
                               ActionCallback selectCallback)
            : this(name, arguments, actionCallback, selectCallback, null)
        {
        }

        public OptionsSpinList(string name, string[] arguments, ActionCallback actionCallback,
                               ActionCallback selectCallback, ChangeCallback changeCallback)
            : base(name, arguments, actionCallback, selectCallback)
        {
            // The lists start empty and gain items only in LoadContent.
            itemsToShow = new StringCollection();
            options = new List<string[]>();
            selectedIndex = new IntCollection();
            if (changeCallback != null)
                OnChange += changeCallback;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A list set here must keep the count and order of options and selectedIndex, since Draw
        /// and the lookups index all of them by the same i.
        /// </summary>
        public StringCollection Items
        {
            get { return itemsToShow; }

            set { itemsToShow = value; }
        }

        public Font Font
        {
            get { return font; }

            set { font = value; }
        }

        public bool UseChoicesOnlyOnSelected
        {
            get { return useChoicesOnlyOnSelected; }

            set { useChoicesOnlyOnSelected = value; }
        }

        public string PreChoise
        {
            get { return preChoise; }

            set { preChoise = value; }
        }

        public string PostChoise
        {
            get { return postChoise; }

            set { postChoise = value; }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Stops at index 0. Items with no choices hold -1, so they also return here without a
        /// change.
        /// </summary>
        public void DecrementOption()
        {
            if (selectedIndex[Selected] <= 0)
                return;

            selectedIndex[Selected]--;

            // Raised after the index changes, so handlers read the new value.
            if (OnChange != null)
                OnChange(Selected, selectedIndex[Selected]);

            // The sound is optional; with no sound name set, only the index and event change.
            if (string.IsNullOrEmpty(soundDecrement))
                return;

            GameManager.Instance.AudioManager.Play2D(soundDecrement);
        }

        public void IncrementOption()
        {
            // Stepping stops at the last choice. With three choices the highest index is 2. An
            // item with no choices has nothing to step to.
            if (options[Selected] == null || selectedIndex[Selected] >= options[Selected].Length - 1)
                return;

            // Only reached when a higher choice exists.
            selectedIndex[Selected]++;

            if (OnChange != null)
                OnChange(Selected, selectedIndex[Selected]);

            if (string.IsNullOrEmpty(soundIncrement))
                return;

            GameManager.Instance.AudioManager.Play2D(soundIncrement);
        }

        /// <summary>
        /// Returns the chosen text of the first item named key that has choices. A same-named item
        /// with no choices is skipped and the search goes on; if nothing matches, the result is an
        /// empty string.
        /// </summary>
        public string GetValue(string key)
        {
            for (int i = 0; i < itemsToShow.Count; i++)
            {
                if (itemsToShow[i] != key)
                    continue;

                if (options[i] == null)
                    continue;

                return options[i][selectedIndex[i]];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when no item matches, the same value as a real first choice.
        /// </summary>
        public int GetValueIndex(string key)
        {
            int index;

            for (index = 0; index < itemsToShow.Count; index++)
            {
                if (itemsToShow[index] != key)
                    continue;

                if (options[index] == null)
                    continue;

                return selectedIndex[index];
            }

            return 0;
        }

        /// <summary>
        /// Calls the full overload with force false.
        /// </summary>
        public bool SetInitial(string key, int value)
        {
            return SetInitial(key, value, false);
        }

        /// <summary>
        /// Sets the first item named key whose choices can take value and raises OnChange. With
        /// three choices, 3 or -1 is refused for that item and the search moves on; false means no
        /// item accepted it.
        /// </summary>
        public bool SetInitial(string key, int value, bool force)
        {
            int index;

            for (index = 0; index < itemsToShow.Count; index++)
            {
                if (itemsToShow[index] != key)
                    continue;

                if (options[index] == null)
                    continue;

                if (value >= options[index].Length)
                    continue;

                if (value < 0)
                    continue;

                selectedIndex[index] = value;

                if (OnChange != null)
                    OnChange(index, value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the full overload with force false.
        /// </summary>
        public bool SetInitial(string key, string value)
        {
            return SetInitial(key, value, false);
        }

        /// <summary>
        /// Selects the choice whose text equals value exactly. With choices "Low;High", value
        /// "High" sets index 1. OnChange is raised only when force is true, so a silent set is
        /// possible.
        /// </summary>
        public bool SetInitial(string key, string value, bool force)
        {
            int index, i;

            for (index = 0; index < itemsToShow.Count; index++)
            {
                if (itemsToShow[index] != key)
                    continue;

                if (options[index] == null)
                    continue;

                for (i = 0; i < options[index].Length; i++)
                {
                    if (options[index][i] != value)
                        continue;

                    selectedIndex[index] = i;

                    if (OnChange != null && force)
                        OnChange(index, i);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives every item named key a new choice array split on ';'. SetInitial then selects
        /// index 0 on the first matching item with choices and raises OnChange.
        /// </summary>
        public void SetOptions(string key, string value)
        {
            int index;

            for (index = 0; index < itemsToShow.Count; index++)
            {
                if (itemsToShow[index] != key)
                    continue;

                options[index] = value.Split(';');

                SetInitial(key, 0);
            }
        }

        #endregion

        #region Contents

        /// <summary>
        /// Arguments are read only when present, and base.LoadContent runs last in both cases.
        /// </summary>
        public override void LoadContent(ContentManager contentManager)
        {
            string[] items;

            string key, value, name, choices;

            int i;

            TextAlignmentFlags align;

            if (arguments != null && arguments.Length > 0)
            {
                // Alignment and colour are collected first and put on the font after the loop, so
                // argument order does not matter.
                align = TextAlignmentFlags.None;

                Color fontColor = Color;

                for (i = 0; i < arguments.Length; i++)
                {
                    // Arguments that StringUtils.GetKeyValue cannot split into key and value are
                    // ignored.
                    if (!StringUtils.GetKeyValue(arguments[i], out key, out value))
                        continue;

                    // This key's value lists the items. Entries are split on '|', each entry goes
                    // to GetKeyValue with ':' as the separator for name and choices, and choices
                    // are split on ';'.
                    if (key == StringDecryptor.DecryptString2(12092))
                    {
                        items = value.Split('|');

                        for (int j = 0; j < items.Length; j++)
                        {
                            if (!StringUtils.GetKeyValue(items[j], out name, out choices, ':'))
                                continue;

                            itemsToShow.Add(name);

                            // Choices equal to this string make an item with no choices, index -1.
                            if (choices == StringDecryptor.DecryptString2(12096))
                            {
                                this.options.Add(null);
                                selectedIndex.Add(-1);
                            }
                            else
                            {
                                this.options.Add(choices.Split(';'));
                                selectedIndex.Add(0);
                            }

                            // One item state is added per item, so the base's per-item state stays
                            // in line with the names.
                            ItemStates.Add(ItemFlags.None);
                        }

                        continue;
                    }

                    switch (key)
                    {
                        case "fontAlign":

                            align = StringUtils.ToTextAlignment(value, ' ');

                            break;

                        case "font":

                            Font = contentManager.Load<Font>(value);

                            break;

                        case "fontColor":

                            fontColor = StringUtils.ToColor(value, ' ');

                            break;

                        case "pre_choise":

                            preChoise = value;

                            break;

                        case "post_choise":

                            postChoise = value;

                            break;

                        case "force_choices":

                            UseChoicesOnlyOnSelected = StringUtils.ToBool(value);

                            break;

                        default:

                            break;
                    }
                }

                // Without a "font" argument there is no font to apply alignment and colour to.
                if (font != null)
                {
                    font.Alignment = align;
                    font.Color = fontColor;
                }
            }

            base.LoadContent(contentManager);
        }

        /// <summary>
        /// The item names, their choices and selected indices are cleared together, so loading
        /// again starts them in line.
        /// </summary>
        public override void UnloadContent()
        {
            itemsToShow.Clear();
            options.Clear();
            selectedIndex.Clear();

            // The font is disposed and cleared, so Draw skips text until a later LoadContent loads
            // a new one.
            if (font != null)
                font.Dispose();
            font = null;

            base.UnloadContent();
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws each item as its name followed by its choice, the choice framed by PreChoise and
        /// PostChoise (on the selected item only when UseChoicesOnlyOnSelected), spun so the
        /// selected item is at the centre.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (!IsVisible)
                return;

            PreDraw(batch, scale, offset, alpha);
            DrawIndicator(batch, scale, offset, alpha);

            if (font != null)
            {
                // Measured on every frame, so names added or changed since the last frame are
                // counted.
                CalculateWidth();

                TextAlignmentFlags alignment = GetItemAlignment(font.Alignment);
                Vector2 position = GetFirstItemPosition(alignment);

                for (int i = 0; i < itemsToShow.Count; i++)
                {
                    Color color;
                    float size;
                    // Colour and size come from the base for item i, for example to mark the
                    // selected item.
                    GetItemLook(i, out color, out size);

                    string text = itemsToShow[i];
                    if (options[i] != null)
                    {
                        // With UseChoicesOnlyOnSelected off, every item is framed. With it on,
                        // only the selected one is.
                        bool framed = !useChoicesOnlyOnSelected || i == Selected;
                        // With PreChoise "<" and PostChoise ">", item "Quality" on choice "High"
                        // reads "Quality <High>".
                        text += " " + (framed ? preChoise : null) + options[i][selectedIndex[i]] + (framed ? postChoise : null);
                    }

                    // Hidden items are not drawn, but position still advances below, so the
                    // spacing between items holds.
                    if (IsItemVisible(i))
                        font.Draw(batch, text, position, alignment | TextAlignmentFlags.CenterVertical, GetFaded(color, alpha), scale, offset, size);

                    position = GetNextItemPosition(position);
                }
            }

            base.Draw(batch, scale, offset, alpha);
        }

        #endregion

        #region Size

        /// <summary>
        /// Only the item names are measured, not the choice text that Draw adds after them.
        /// </summary>
        public void CalculateWidth()
        {
            itemSize.X = 0;

            itemSize.Y = Font.LineHeight;

            for (int i = 0; i < itemsToShow.Count; ++i)
                itemSize.X = Math.Max(itemSize.X, Font.MeasureString(itemsToShow[i]));
        }

        #endregion

        #region Properties

        public override int Count
        {
            get { return itemsToShow.Count; }
        }

        public override Point ItemSize
        {
            get { return itemSize; }
        }

        public override int TypeId
        {
            // Taken from the hash of the type's name, so every instance of this class gives the
            // same id.
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Disposes the font, empties the name list and drops it, then returns the base result.
        /// </summary>
        protected override bool Disposing()
        {
            if (font != null)
                font.Dispose();
            font = null;

            for (int i = 0; i < itemsToShow.Count; i++)
                itemsToShow[i] = null;

            itemsToShow = null;

            return base.Disposing();
        }

        #endregion
    }
}
