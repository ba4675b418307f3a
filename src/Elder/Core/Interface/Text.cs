using System;
using Elder.Core.Collections;
using Elder.Core.Graphic;
using Elder.Core.Geometry;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
    public class Text : WidgetBase
    {
        private TextAlignmentFlags textAlignment;
        private Font _mFont;

        private StringCollection TextLines;

        private int _mMaxWidth;

        public Text(string name, string[] arguments)
            : base(name, arguments)
        {
            TextLines = new StringCollection();
        }

        #region Properties
        public string Caption
        {
            get { return TextLines.Count == 0 ? string.Empty : TextLines[0]; }
            
            set
            {
                if (TextLines.Count == 0)
                {
                    AddLine(value);
                    return;
                }
                // measure the new line length
                int calculatedLength = Font.MeasureString(value);

                // widen the box if the new line is longer
                if (calculatedLength > _mMaxWidth)
                {
                    _mMaxWidth = calculatedLength;
                }

                TextLines[0] = value;
            }
        }

        public StringCollection Lines
        {
            get { return (TextLines); }
            set { TextLines = value; }
        }

        public TextAlignmentFlags TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; }
        }

        public Font Font
        {
            get { return _mFont; }
            set { _mFont = value; }
        }

        public override RectangleFP Relative
        {
            get { return (new RectangleFP(base.Relative.X, base.Relative.Y, _mMaxWidth, TextLines.Count * Font.LineHeight)); }
            set {
                base.Relative = new RectangleFP(value.X, value.Y, _mMaxWidth, TextLines.Count * Font.LineHeight);
#if DEBUG
                System.Diagnostics.Debug.Assert((value.PercentageBasedDimensions & (int)RectangleFP.EPercentageBasedDetectionFlags.Height) == 0);
#endif
            }
        }

        #endregion

        public void AddLine(string line)
        {
            // dimension check
            if (_mMaxWidth < Font.MeasureString(line))
                _mMaxWidth = Font.MeasureString(line);
            TextLines.Add(line);
        }

        public void ClearLines()
        {
            TextLines.Clear();
        }

        /// <summary>
        /// Set Text through AutoWrap
        /// </summary>
        public void SetText(StringCollection lines, int width)
        {
            string line = String.Empty;
            string[] words;
            int totLen = 0;


            // loop through each line in the collection
            for (int outer = 0; outer < lines.Count; outer++)
            {
                words = lines[outer].Split(' ');


                // loop through each word in the line
                for (int inner = 0; inner < words.Length; inner++)
                {
                    if (words[inner] == "")//extra spaces break the line
                    {
                        TextLines.Add(line);
                        TextLines.Add("");
                        line = String.Empty;
                        totLen = 0;
                        continue;
                    }

                    int calcLen = Font.MeasureString(words[inner] + " ");
                    // if the word fits then add it to the line
                    if ((totLen + calcLen) <= width)
                    {
                        totLen += calcLen;
                        line += words[inner] + " ";
                    }
                    else
                    {
                        // otherwise add this line to the collection
                        // and start the next line with this word
                        TextLines.Add(line);
                        line = words[inner] + " ";
                        totLen = calcLen;
                    }
                }

                // each input line ends its own output line
                if (!String.IsNullOrEmpty(line))
                {
                    TextLines.Add(line);
                    line = String.Empty;
                    totLen = 0;
                }
            }
        }
        public override int TypeId => GetType().Name.GetHashCode();

        public override string TypeName => GetType().Name;

        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null && arguments.Length > 0)
            {
                TextAlignmentFlags alignment = TextAlignmentFlags.None;
                for (var x = 0; x < arguments.Length; x++)
                {
                    
                    if (!StringUtils.GetKeyValue(arguments[x], out var key, out var value)) continue;
                    switch (key)
                    {
                        case "Caption":
                            Caption = value;
                            break;
                        
                        case "Color":
                            Color = StringUtils.ToColor(value, ' ');

                            break;
                        case "Font":
                            Font = contentManager.Load<Font>(value);
                            break;
                        
                        case "TextAlignment":
                            alignment = StringUtils.ToTextAlignment(value, ' ');

                            break;
                        case "Lines":
                            string[] lines = value.Split('|');
                            for (int loop = 0; loop < lines.Length; loop++)
                            {
                                if (string.IsNullOrEmpty(lines[loop]) && loop == lines.Length - 1) continue;
                                AddLine(lines[loop]);
                            }
                            break;
                    }
                }

                if (_mFont != null)
                {
                    textAlignment = alignment;
                }
            }
            
            base.LoadContent(contentManager);
        }

        /// <summary>
        /// Draws the lines one below the other, each placed in the box by the text alignment.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (!IsVisible)
                return;

            if (_mFont != null)
            {
                TextAlignmentFlags alignment = textAlignment & (TextAlignmentFlags.Left | TextAlignmentFlags.Right | TextAlignmentFlags.CenterHorizontal);
                Vector2 position = GetTextOrigin(alignment);

                for (int i = 0; i < TextLines.Count; i++)
                {
                    _mFont.Draw(batch, TextLines[i], position, alignment, GetFaded(Color, alpha), scale, offset, 1f);
                    position.Y += _mFont.LineHeight;
                }
            }

            base.Draw(batch, scale, offset, alpha);
        }

        public override void UnloadContent()
        {
            if (_mFont != null)
            {
                _mFont.Dispose();
                _mFont = null;
            }

            TextLines.Clear();
            base.UnloadContent();
        }


        protected override bool Disposing()
        {
            for (int x = 0; x < TextLines.Count; x++ )
            {
                TextLines[x] = null;
            }
            TextLines = null;

            if (_mFont != null)
            {
                _mFont.Dispose();
            }
            _mFont = null;

            return base.Disposing();
        }

    }
}
