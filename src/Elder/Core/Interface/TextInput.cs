/*
 * A single-line text field widget that draws an optional prefix followed by an editable value,
 * adding a blinking cursor character while it is selected. Selecting it subscribes to the shared
 * TextState singleton, pushes its value and length limit there, and copies the value back whenever
 * that state raises OnUpdate. Deselecting it unsubscribes. LoadContent reads key/value argument
 * strings to configure the widget. Update drives TextState and the blink timer, Draw renders the
 * combined text, and UnloadContent and Disposing deselect before releasing the font.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Geometry;
using Elder.Core.Graphic;
using Elder.Core.Helper;
using Elder.Core.Input;
using Elder.Core.Interface;

namespace Elder.Core.Interface
{
    public class TextInput : WidgetBase
    {
        /// <summary>
        /// Blink period: Update flips _Toggle each time _Elapsed reaches it.
        /// </summary>
        private TimeSpan _Interval;
        /// <summary>
        /// Milliseconds accumulated since the last blink toggle; reset to zero whenever the widget
        /// is not selected.
        /// </summary>
        private double _Elapsed;
        /// <summary>
        /// Blink phase: the cursor is drawn only while this is true and the widget is selected.
        /// </summary>
        private bool _Toggle;
        private bool _IsSelected;
        /// <summary>
        /// Cached measured widths of Value and PreInput; their sum is the width Relative reports.
        /// </summary>
        private int _ValueSize;
        private int _PreInputSize;

        public TextInput(string name, string[] arguments)
            : base(name, arguments)
        {
        }

        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                this._IsSelected = value;

                // Selecting wires this widget to the shared TextState and seeds it with the
                // current value and length limit, so typing continues from the text already shown.
                if (this._IsSelected == true)
                {
                    TextState textState = TextState.Instance;
                    {
                        textState.OnUpdate += this.OnTextStateUpdate;

                        textState.Value = _Value;
                        textState.Length = this._Length;
                    }
                }
                else
                {
                    // Deselecting detaches the handler so later TextState updates no longer
                    // overwrite this widget's Value.
                    TextState.Instance.OnUpdate -= this.OnTextStateUpdate;
                }
            }
        }

        private char _Cursor;
        public char Cursor
        {
            get { return this._Cursor; }
            set { this._Cursor = value; }
        }

        public TimeSpan Interval
        {
            get { return this._Interval; }
            set { this._Interval = value; }
        }

        private string _Value;
        public string Value
        {
            get { return this._Value; }
            // Stores the text and re-measures it with the current font in one step, so Font must
            // already be set before Value is assigned.
            set { this._ValueSize = this._Font.MeasureString(this._Value = value); }
        }

        private string _PreInput;
        public string PreInput 
        {
            get { return this._PreInput; }
            set { this._PreInputSize = this._Font.MeasureString(this._PreInput = value); }
        }

        private int _Length;
        public int Length
        {
            get { return this._Length; }
            set
            {
                this._Length = value;

                // Only a selected widget is attached to the shared TextState, so the limit is
                // forwarded there only then.
                if (this._IsSelected)
                {
                    TextState.Instance.Length = this._Length ;
                }
            }
        }

        private TextAlignmentFlags _TextAlignment;
        public TextAlignmentFlags TextAlignment
        {
            get { return this._TextAlignment; }
            set { this._TextAlignment = value; }
        }

        private Font _Font;
        public Font Font
        {
            get { return this._Font; }
            set { this._Font = value; }
        }

        public override RectangleFP Relative
        {
            // Width is the measured prefix plus value width and height is one font line, whatever
            // size was stored or assigned; only the position comes from the base.
            get { return new RectangleFP(base.Relative.X, base.Relative.Y, this._ValueSize + this._PreInputSize ,this._Font.LineHeight); }
            set { base.Relative = new RectangleFP(value.X, value.Y, this._ValueSize + this._PreInputSize, this._Font.LineHeight); }
        }

        private void OnTextStateUpdate()
        {
            // Goes through the Value setter so the cached width is refreshed on each change.
            this.Value = TextState.Instance.Value;
        }

        public override int TypeId
        {
            // Derived from the class name, so every instance of the same class reports the same
            // id.
            get { return this.GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return this.GetType().Name; }
        }

        public override void LoadContent(ContentManager contentManager)
        {
            // Without arguments nothing is configured here and only the base loading runs.
            if (arguments != null && arguments.Length > 0)
            {
                Color color = Color.White;
                TextAlignmentFlags TextAlignment = TextAlignmentFlags.None;

                string Name;
                string Value;

                for (int i = 0; i < arguments.Length; i++)
                {
                    // Entries that fail to parse or have an unrecognised name are ignored.
                    // Arguments apply in order, so Font must come before Value or PreInput,
                    // because their setters measure text.
                    if (StringUtils.GetKeyValue(arguments[i]
                    , out Name
                    , out Value) == true)
                    {
                        if (Name == "Center")
                        {
                            TextAlignment = StringUtils.ToTextAlignment(Value, ' ');
                        }
                        else if (Name == "Font")
                        {
                            this.Font = contentManager.Load<Font>(Value);
                        }
                        else if (Name == "Color")
                        {
                            color = StringUtils.ToColor(Value, ' ');
                        }
                        else if (Name == "IsSelected")
                        {
                            // Selecting at load time pushes whatever Value has been set so far
                            // into TextState, so the order of this argument relative to Value
                            // matters.
                            this.IsSelected = StringUtils.ToBool(Value);
                        }
                        else if (Name == "Length")
                        {
                            this.Length = StringUtils.ToInt32(Value);
                        }
                        else if (Name == "Value")
                        {
                            this.Value = Value;
                        }
                        else if (Name == "VALUE_KEY_2")
                        {
                            this.Value = Value;
                        }
                        else if (Name == "PreInput")
                        {
                            this.PreInput = Value;
                        }
                        else if (Name == "Interval")
                        {
                            this.Interval = StringUtils.ToTimeSpan(Value);
                        }
                        else if (Name == "Cursor")
                        {
                            // Only the first character of the value is used.
                            this.Cursor = Value[0];
                        }
                    }
                }

                // Alignment and colour are applied only when a font was loaded; otherwise the
                // parsed values are discarded.
                if (this._Font != null)
                {
                    this.TextAlignment = TextAlignment;
                    this.Color = color;
                }
            }

            base.LoadContent(contentManager);
        }

        public override void UnloadContent()
        {
            // Deselecting first unsubscribes from the shared TextState, so it keeps no reference
            // to this widget after unload.
            this.IsSelected = false;
                
            if (this._Font != null)
            {
                this._Font.Dispose();
            }

            this._Font = null;

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (this._IsSelected == true)
            {
                // The selected widget advances TextState each frame, which may raise OnUpdate and
                // refresh Value.
                TextState.Instance.Update();

                this._Elapsed += gameTime.ElapsedGameTime.TotalMilliseconds;

                // For example, with a 500 ms interval at about 16.7 ms per frame, the cursor flips
                // roughly every 30 frames. A zero interval flips it on every update.
                if (this._Elapsed >= this._Interval.TotalMilliseconds)
                {
                    this._Toggle = !this._Toggle;

                    this._Elapsed = 0;
                }
            }
            else
            {
                // Because of this reset, the first blink after selection takes a full interval.
                // _Toggle keeps its last phase.
                this._Elapsed = 0;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws PreInput and Value, with the cursor after them while selected and blinked on.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (!IsVisible)
                return;

            if (this._Font != null)
            {
                RectangleFP absolute = this.Absolute;
                // PreInput is drawn as a fixed prefix immediately before the value.
                string text = this._PreInput + this._Value;
                if (this._IsSelected && this._Toggle)
                    text += this._Cursor;

                this._Font.Draw(batch, text, new Vector2(absolute.X, absolute.Y), this._TextAlignment, GetFaded(Color, alpha), scale, offset, 1f);
            }

            base.Draw(batch, scale, offset, alpha);
        }

        protected override bool Disposing()
        {
            // Same teardown as UnloadContent: detach from TextState, then release the font.
            this.IsSelected = false;

            if (this._Font != null)
            {
                this._Font.Dispose();
            }

            this._Font = null;
            return base.Disposing();
        }
    }
}
