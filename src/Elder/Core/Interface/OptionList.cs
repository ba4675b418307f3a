/*
 * Shows a vertical menu of named rows, each with its own list of string choices, for stepping
 * through settings. LoadContent builds three parallel collections (names, value arrays, current
 * indices) from "key=value"-style arguments, so rows exist only after it runs. Increment and
 * Decrement move the row selection and skip heading rows, which have no values; IncrementOption
 * and DecrementOption step the chosen value of the selected row. GetValue and SetInitial read or
 * preset a choice by row name, and Draw renders each row's name with its current value beside it.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Elder.Core.Graphic;
using Elder.Core.Services;
using Elder.Core.Input;
using Elder.Core.Audio;
using Elder.Core.Collections;
using Elder.Core.Helper;
using Elder.Core.Geometry;
#endregion

namespace Elder.Core.Interface
{
    public class OptionList : ListBase
    {
        public OptionList(string name, string[] arguments)
            : this(name, arguments, null)
        {
        }

        public OptionList(string name, string[] arguments, ActionCallback actionCallback)
            : base(name, arguments, actionCallback)
        {
            // The collections start empty and are filled only by LoadContent, so Count is zero
            // until then.
            optionNames = new StringCollection();
            optionValues = new List<string[]>();
            optionIndices = new IntCollection();
        }

        #region Properties

        private TextAlignmentFlags textAlignment;
        public TextAlignmentFlags TextAlignment
        {
            get { return this.textAlignment; }
            set { this.textAlignment = value; }
        }

        private Font font;
        public Font Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        /// <summary>
        /// optionNames, optionValues and optionIndices are parallel: index i in each describes row
        /// i, so every add must touch all three. A heading row stores null values and index -1.
        /// </summary>
        private StringCollection optionNames;


        private List<string[]> optionValues;


        private IntCollection optionIndices;


        /// <summary>
        /// Horizontal offset added to the row position when drawing the value, so the value column
        /// starts this far right of the name.
        /// </summary>
        private int spacer;
        public int Spacer
        {
            get { return this.spacer; }
            set { this.spacer = value; }
        }

        public void DecrementOption()
        {
            // The value index stops at 0 and never wraps. A heading row holds -1, so this test
            // also leaves headings alone.
            if (optionIndices[this.Selected] > 0)
            {
                if (!string.IsNullOrEmpty(soundDecrement))
                {
                    GameManager.Instance.AudioManager.Play2D(soundDecrement);
                }

                optionIndices[this.Selected] = optionIndices[this.Selected] - 1;
            }
        }

        public void IncrementOption()
        {
            // The last value is a hard stop, and values do not wrap around. A heading row has no
            // values to step to.
            if (optionValues[this.Selected] == null || optionIndices[this.Selected] >= optionValues[this.Selected].Length - 1) { return; }

            optionIndices[this.Selected] = optionIndices[this.Selected] + 1;

            if (string.IsNullOrEmpty(soundIncrement)) { return; }

            GameManager.Instance.AudioManager.Play2D(soundIncrement);
        }

        public string GetValue(string key)
        {
            // The first row with this name that has values wins, and the loop moves past a heading
            // with the same name. An empty string is returned when no such row exists.
            for (int i = 0; i < optionNames.Count; i++)
            {
                if (optionNames[i] == key && optionValues[i] != null)
                {
                    return optionValues[i][optionIndices[i]];
                }
            }

            return string.Empty;
        }

        public bool SetInitial(string key, string value)
        {
            // Comparison is the ordinal, case-sensitive string ==. If the first row with this name
            // lacks the value, later rows with the same name are still tried. On a miss no index
            // changes and false is returned.
            for (int i = 0; i < optionNames.Count; i++)
            {
                if (optionNames[i] != key || optionValues[i] == null)
                { continue; }

                for (int j = 0; j < optionValues[i].Length; j++)
                {
                    if (optionValues[i][j] == value)
                    {
                        optionIndices[i] = j;
                        return true;
                    }
                }
            }

            return false;
        }

        public override int Count
        {
            get { return this.optionNames.Count; }
        }


        public override Point ItemSize
        {
            get
            {
                // Width is the control's absolute width and height is one font line, so this needs
                // Font to be loaded.
                Point output = Point.Zero;
                output.X = (int)Absolute.Width;
                output.Y = this.font.LineHeight;
                return output;
            }
        }

        public override int TypeId
        {
            // Both identifiers come from the runtime type, so a subclass reports its own name
            // rather than OptionList.
            get { return this.GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return this.GetType().Name; }
        }

        #endregion


        /// <summary>
        /// Decrease the selection by one row.
        /// </summary>
        public override void Decrement()
        {
            if (this.selected <= 0)
            {
                return;
            }

            selectedLast = selected;
            selected--;

            if (!string.IsNullOrEmpty(this.soundDecrement))
            {
                GameManager.Instance.AudioManager.Play2D(soundDecrement);
            }

            // Skips one heading row. For rows [A, heading, B] with B selected, selected goes 2 to
            // 1, hits the heading, and moves on to 0. For rows [heading, A] with A selected, it
            // drops to 0 and bounces back to 1, although the sound has already played and
            // selectedLast has already been set.
            if (optionValues[this.selected] == null)
            {
                if (this.selected > 0)
                {
                    selected--;
                }
                else
                {
                    selected++;
                }
            }
        }


        /// <summary>
        /// Increase the selection by one row.
        /// </summary>
        public override void Increment()
        {
            if (this.selected >= Count - 1)
            {
                return;
            }

            selectedLast = selected;
            selected++;

            if (!string.IsNullOrEmpty(this.soundIncrement))
            {
                GameManager.Instance.AudioManager.Play2D(soundIncrement);
            }

            // Mirror of Decrement. For rows [A, heading] with A selected, selected becomes 1,
            // finds the heading on the last row and returns to 0.
            if (optionValues[this.selected] == null)
            {
                if (this.selected < Count - 1)
                {
                    selected++;
                }
                else
                {
                    selected--;
                }
            }
        }


        public override void LoadContent(ContentManager contentManager)
        {
            // Without arguments no rows are created and only the base content is loaded.
            if (arguments != null && arguments.Length > 0)
            {
                TextAlignmentFlags alignment = TextAlignmentFlags.None;
                Microsoft.Xna.Framework.Graphics.Color textColor = Microsoft.Xna.Framework.Graphics.Color.White;
                string key, value;

                for (int index = 0; index < arguments.Length; index++)
                {
                    if (!Elder.Core.Helper.StringUtils.GetKeyValue(arguments[index], out key, out value))
                    {
                        continue;
                    }

                    if (key == "alignment")
                    {
                        alignment = Elder.Core.Helper.StringUtils.ToTextAlignment(value, ' ');
                    }
                    else if (key == "fontname")
                    {
                        Font = contentManager.Load<Font>(value);
                    }
                    else if (key == "textcolor")
                    {
                        textColor = Elder.Core.Helper.StringUtils.ToColor(value, ' ');
                    }
                    else if (key == "spacer")
                    {
                        Spacer = Elder.Core.Helper.StringUtils.ToInt32(value);
                    }
                    else if (key == App.Security.StringDecryptor.DecryptString2(7740))
                    {
                        string[] rows = value.Split('|');

                        for (int x = 0; x < rows.Length; x++)
                        {
                            string name, option;
                            if (!Elder.Core.Helper.StringUtils.GetKeyValue(rows[x], out name, out option, ':'))
                            {
                                continue;
                            }

                            // An option equal to DecryptString2(7744) marks a heading row. Any
                            // other option string is split on ';', so "Low;Mid;High" becomes three
                            // values with index 0 showing "Low".
                            if (option == App.Security.StringDecryptor.DecryptString2(7744))
                            {
                                optionNames.Add(name);
                                optionValues.Add(null);
                                optionIndices.Add(-1);
                            }
                            else
                            {
                                optionNames.Add(name);
                                optionValues.Add(option.Split(';'));
                                optionIndices.Add(0);
                            }
                        }
                    }
                }

                // The parsed alignment and colour take effect only when a font was loaded.
                // Otherwise they are discarded.
                if (this.font != null)
                {
                    TextAlignment = alignment;
                    Color = textColor;
                }
            }

            base.LoadContent(contentManager);
        }


        /// <summary>
        /// Draws the rows one line each from the top: the name, and Spacer further right the
        /// row's value; the selected row in the active colour.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (!IsVisible)
                return;

            if (this.font != null)
            {
                RectangleFP absolute = Absolute;
                Vector2 position = new Vector2(absolute.X, absolute.Y);

                // Heading rows draw only their name, and every row moves down by one LineHeight.
                // Colours pass through GetFaded with the given alpha.
                for (int i = 0; i < this.optionNames.Count; i++)
                {
                    Color color = GetFaded(i == this.Selected ? ActiveColor : InactiveColor, alpha);
                    this.font.Draw(batch, this.optionNames[i], position, this.textAlignment, color, scale, offset, 1f);
                    if (this.optionValues[i] != null)
                        this.font.Draw(batch, this.optionValues[i][this.optionIndices[i]], position + new Vector2(this.spacer, 0), this.textAlignment, color, scale, offset, 1f);
                    position.Y += this.font.LineHeight;
                }
            }

            // The base is drawn even when no font is set, in which case no rows appear.
            base.Draw(batch, scale, offset, alpha);
        }


        /// <summary>
        /// Unload the loaded content.
        /// </summary>
        public override void UnloadContent()
        {
            // Clearing removes the rows, so Count drops to zero until LoadContent runs again.
            this.optionNames.Clear();
            this.optionValues.Clear();

            if (this.Font != null)
            {
                this.Font.Dispose();
                this.Font = null;
            }

            base.UnloadContent();
        }


        protected override bool Disposing()
        {
            if (this.Font != null)
            {
                this.Font.Dispose();
                this.Font = null;
            }

            // Entries and then the collections themselves are nulled, so the list cannot be used
            // after disposal. The base's result is passed back to the caller.
            for (int i = 0; i < this.optionNames.Count; i++)
            {
                this.optionNames[i] = null;
            }
            this.optionNames = null;

            for (int i = 0; i < this.optionValues.Count; i++)
            {
                this.optionValues[i] = null;
            }
            this.optionValues = null;
            this.optionIndices = null;

            return base.Disposing();
        }
    }
}
