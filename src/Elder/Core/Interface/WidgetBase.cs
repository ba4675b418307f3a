/*
 * LoadContent, Update, UnloadContent, Draw and Dispose each handle this widget and then recurse
 * into the children in list order, so one call on the root reaches the whole tree. AddWidget and
 * RemoveWidget keep each child's parent link in step with the child list. Absolute follows those
 * links up to the root to turn a parent-relative rectangle into screen coordinates. LoadContent
 * writes the percentage flags into the stored rectangle and Absolute reads them from there, so
 * both depend on that one field.
 */
using System;
using System.Collections.Generic;
using Elder.Core.Geometry;
using Elder.Core.Graphic;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
    /// <summary>
    /// Base of every widget: a named node of the widget tree, built from "key=value" arguments that
    /// LoadContent reads (Position, Size, Color, Visible, Rotation, Shader), with child widgets and
    /// animations.
    /// </summary>
    public abstract class WidgetBase : IDisposable
    {
        /// <summary>
        /// Raw argument strings that LoadContent parses. When null, parsing is skipped and the
        /// children still load. Subclasses can read them for their own keys.
        /// </summary>
        protected string[] arguments;
        private string name;
        private WidgetBase parent;
        private List<WidgetBase> widgets = new List<WidgetBase>();
        private List<AnimationBase> animations = new List<AnimationBase>();
        /// <summary>
        /// Backing field of Relative; Absolute takes the percentage flags from here, not from the
        /// Relative getter.
        /// </summary>
        private RectangleFP relative;
        private Color color = Color.White;
        private bool isVisible = true;
        private float rotation;
        private Effect shader;

        protected WidgetBase(string name, string[] arguments)
        {
            this.name = name;
            this.arguments = arguments;
        }

        public abstract int TypeId { get; }

        public abstract string TypeName { get; }

        public string Name
        {
            get { return name; }
        }

        public WidgetBase Parent
        {
            get { return parent; }
        }

        public List<WidgetBase> Widgets
        {
            get { return widgets; }
        }

        public List<AnimationBase> Animations
        {
            get { return animations; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public SpriteEffects Effects
        {
            get { return SpriteEffects.None; }
        }

        public float Layer
        {
            get { return 0f; }
        }

        public Effect Shader
        {
            get { return shader; }
        }

        /// <summary>
        /// Position and size relative to the parent; dimensions flagged in PercentageBasedDimensions
        /// are percentages of the parent's size.
        /// </summary>
        public virtual RectangleFP Relative
        {
            get { return relative; }
            set { relative = value; }
        }

        /// <summary>
        /// Position and size on the screen.
        /// </summary>
        public RectangleFP Absolute
        {
            get
            {
                RectangleFP rect = Relative;
                // A root widget returns its Relative rectangle as it is, so its values are already
                // screen units and its percentage flags have no effect.
                if (parent == null)
                    return rect;
                // The flags are read from the stored rectangle, as overrides of Relative build a
                // new one without them.
                rect.PercentageBasedDimensions = relative.PercentageBasedDimensions;
                RectangleFP area = parent.Absolute;
                // Flagged values become percentages of the parent's size. With a parent at (100,
                // 50, 800, 600), X=10% and Width=50% give 80 and 400, and X becomes 180 after the
                // offset, while an unflagged Y=20 becomes 70.
                if ((rect.PercentageBasedDimensions & (int)RectangleFP.EPercentageBasedDetectionFlags.X) != 0) rect.X = area.Width * rect.X / 100f;
                if ((rect.PercentageBasedDimensions & (int)RectangleFP.EPercentageBasedDetectionFlags.Y) != 0) rect.Y = area.Height * rect.Y / 100f;
                if ((rect.PercentageBasedDimensions & (int)RectangleFP.EPercentageBasedDetectionFlags.Width) != 0) rect.Width = area.Width * rect.Width / 100f;
                if ((rect.PercentageBasedDimensions & (int)RectangleFP.EPercentageBasedDetectionFlags.Height) != 0) rect.Height = area.Height * rect.Height / 100f;
                // The parent's position is added after scaling, so percentages apply to the
                // parent's size only, never to its position.
                rect.X += area.X;
                rect.Y += area.Y;
                return rect;
            }
        }

        /// <summary>
        /// The area inside the widget, relative to its absolute position.
        /// </summary>
        public RectangleFP ClientArea
        {
            get
            {
                RectangleFP absolute = Absolute;
                return new RectangleFP(0, 0, absolute.Width, absolute.Height);
            }
        }

        public void AddWidget(WidgetBase widget)
        {
            widget.parent = this;
            widgets.Add(widget);
        }

        public void RemoveWidget(WidgetBase widget)
        {
            // The parent link is cleared only when the widget was in this list, so removing
            // another widget's child leaves that child untouched.
            if (widgets.Remove(widget))
                widget.parent = null;
        }

        /// <summary>
        /// Adds an animation; Update runs it on this widget while it is active. The name only
        /// labels the animation.
        /// </summary>
        public void AddAnimation(string name, AnimationBase animation)
        {
            animations.Add(animation);
        }

        /// <summary>
        /// Applies a transparency (0 opaque, 255 invisible) to a colour.
        /// </summary>
        public Color GetFaded(Color color, byte alpha)
        {
            // Integer arithmetic scales the existing alpha by (255 - alpha) / 255 and truncates:
            // A=200 with alpha 51 gives 200 * 204 / 255 = 160. Alpha 0 keeps A and alpha 255 gives
            // 0.
            return new Color(color, (byte)(color.A * (255 - alpha) / 255));
        }

        /// <summary>
        /// Where the first line of text with the given horizontal alignment starts: the left edge,
        /// the right edge or the middle of the widget's top.
        /// </summary>
        protected Vector2 GetTextOrigin(TextAlignmentFlags alignment)
        {
            RectangleFP absolute = Absolute;
            Vector2 position = new Vector2(absolute.X, absolute.Y);
            // Right is tested before CenterHorizontal, so with both flags the origin is the right
            // edge; vertical alignment never moves Y from the top.
            if ((alignment & TextAlignmentFlags.Right) != 0)
                position.X += absolute.Width;
            else if ((alignment & TextAlignmentFlags.CenterHorizontal) != 0)
                position.X += absolute.Width / 2f;
            return position;
        }

        public virtual void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
            {
                string key, value;
                // Parsing starts from the current rectangle, so a widget given only Position keeps
                // its earlier size, and the reverse.
                RectangleFP rect = relative;
                // Relative is assigned only when Position or Size appeared, so an override of its
                // setter is not called for widgets without layout arguments.
                bool placed = false;

                for (int i = 0; i < arguments.Length; i++)
                {
                    // Entries that StringUtils.GetKeyValue rejects are skipped, and unknown keys
                    // fall through the switch. A key given twice takes its later value.
                    if (!StringUtils.GetKeyValue(arguments[i], out key, out value))
                        continue;

                    switch (key)
                    {
                        case "Position":
                            placed = true;
                            // Each ReadDimension call splits the whole value again and picks its
                            // own index: "10% 45%" gives X = 10 and Y = 45, both flagged as
                            // percentages.
                            rect.X = ReadDimension(value, 0, ref rect, RectangleFP.EPercentageBasedDetectionFlags.X);
                            rect.Y = ReadDimension(value, 1, ref rect, RectangleFP.EPercentageBasedDetectionFlags.Y);
                            break;
                        case "Size":
                            placed = true;
                            rect.Width = ReadDimension(value, 0, ref rect, RectangleFP.EPercentageBasedDetectionFlags.Width);
                            rect.Height = ReadDimension(value, 1, ref rect, RectangleFP.EPercentageBasedDetectionFlags.Height);
                            break;
                        case "Color":
                            Color = StringUtils.ToColor(value, ' ');
                            break;
                        case "Visible":
                            IsVisible = StringUtils.ToBool(value);
                            break;
                        case "Rotation":
                            // The argument is in degrees and is stored in radians, so "90" becomes
                            // about 1.5708.
                            Rotation = MathHelper.ToRadians(StringUtils.ToFloat(value));
                            break;
                        case "Shader":
                            shader = contentManager.Load<Effect>(value);
                            break;
                    }
                }

                if (placed)
                {
                    // The flags are copied into the field after the setter runs, because an
                    // override of Relative may not keep them and Absolute reads them from the
                    // field.
                    Relative = rect;
                    relative.PercentageBasedDimensions = rect.PercentageBasedDimensions;
                }
            }

            for (int i = 0; i < widgets.Count; i++)
                widgets[i].LoadContent(contentManager);
        }

        /// <summary>
        /// Reads the index-th of the space separated numbers; a trailing '%' flags it as a percentage.
        /// </summary>
        private static float ReadDimension(string value, int index, ref RectangleFP rect, RectangleFP.EPercentageBasedDetectionFlags flag)
        {
            // RemoveEmptyEntries lets the numbers be separated by several spaces. A value with
            // fewer than index + 1 numbers throws IndexOutOfRangeException.
            string[] parts = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string part = parts[index];
            // The flag is cleared first, so a later value without '%' turns a percentage back into
            // an absolute number, as in "Size=50% 20%" followed by "Size=300 20%".
            rect.PercentageBasedDimensions &= ~(int)flag;
            if (part.EndsWith("%"))
            {
                rect.PercentageBasedDimensions |= (int)flag;
                part = part.TrimEnd('%');
            }
            return StringUtils.ToFloat(part);
        }

        public virtual void UnloadContent()
        {
            shader = null;

            for (int i = 0; i < widgets.Count; i++)
                widgets[i].UnloadContent();
        }

        public virtual void Update(GameTime gameTime)
        {
            // Inactive animations are skipped but stay in the list, and this widget's animations
            // run before its children update.
            for (int i = 0; i < animations.Count; i++)
            {
                if (animations[i].IsActive)
                    animations[i].Update(gameTime, this);
            }

            for (int i = 0; i < widgets.Count; i++)
                widgets[i].Update(gameTime);
        }

        /// <summary>
        /// Draws the child widgets; alpha is a transparency, 0 is opaque.
        /// </summary>
        protected virtual void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            // A hidden widget hides its whole subtree. The base only draws the children, so
            // subclasses draw their own content.
            if (!IsVisible)
                return;

            for (int i = 0; i < widgets.Count; i++)
                widgets[i].Draw(batch, scale, offset, alpha);
        }

        #region Disposing
        [NonSerialized]
        private bool isDisposed;

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Dispose()
        {
            // The result of Disposing decides whether the widget counts as disposed; while it
            // returns false, a later Dispose calls it again.
            if (!isDisposed)
                isDisposed = Disposing();

            GC.SuppressFinalize(this);
        }

        protected virtual bool Disposing()
        {
            for (int i = 0; i < widgets.Count; i++)
                widgets[i].Dispose();
            widgets.Clear();

            for (int i = 0; i < animations.Count; i++)
                animations[i].Dispose();
            animations.Clear();

            return true;
        }
        #endregion
    }
}
