/*
 * Keeps a selected index like a list but animates each change. Setting Selected records the
 * previous index, resets spinTicks and, if the index really changed, starts a spin. Each Update
 * advances spinTicks from 0 toward 1 over SpinTime seconds and turns it into spinPosition, the
 * shift of the item strip that brings the selected item to the widget centre. Subclasses draw
 * their items with GetFirstItemPosition, GetNextItemPosition and GetItemLook, calling PreDraw
 * before the items and this Draw afterwards. ItemStates needs an entry for every index that
 * IsItemDisabled, Select or GetItemLook sees.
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
    /// Base of the spin lists: the selected item sits at the centre and the items spin past it.
    /// Disabled items are shown in the disabled colours and can be selected, but Select does
    /// nothing on them. Keys: Orientation, Spacer, ActiveColor, InactiveColor,
    /// ActiveDisabledColor, InactiveDisabledColor, ActiveScale, InactiveScale, soundIncrement,
    /// soundDecrement, Descriptions ('|' separated), Indicator (texture).
    /// </summary>
    public abstract class SpinListBase : WidgetBase
    {
        public delegate void ActionCallback(int index);

        /// <summary>
        /// The number of seconds a spin takes; Update divides the elapsed time by it.
        /// </summary>
        private const float SpinTime = 0.2f;

        protected int selected, selectedLast;
        /// <summary>
        /// spinPosition is the current shift of the item strip along the orientation. spinTicks is
        /// the spin's progress from 0 to 1, and it is 0 whenever no spin is running.
        /// </summary>
        protected float spinPosition, spinTicks;
        protected string soundDecrement, soundIncrement;
        /// <summary>
        /// True only from a change of Selected until the Update in which spinTicks reaches 1.
        /// </summary>
        private bool spinning;
        private ActionCallback actionCallback, selectCallback;
        /// <summary>
        /// Indexed directly by item index, so an index past its end makes IsItemDisabled throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private List<ItemFlags> itemStates = new List<ItemFlags>();
        /// <summary>
        /// Filled from the Descriptions argument. An index with no description leaves the
        /// Description text unchanged.
        /// </summary>
        private List<string> itemDescriptions = new List<string>();
        private List<object> itemObjects = new List<object>();
        private Text description;
        private Texture2D indicator;
        private OrientationType orientation = OrientationType.Vertical;
        private float spacer;
        private Color activeColor = Color.White, inactiveColor = Color.LightGray;
        private Color activeDisabledColor = Color.Gray, inactiveDisabledColor = Color.DarkGray;
        private float activeScale = 1f, inactiveScale = 1f;

        protected SpinListBase(string name, string[] arguments, ActionCallback actionCallback, ActionCallback selectCallback)
            : base(name, arguments)
        {
            this.actionCallback = actionCallback;
            this.selectCallback = selectCallback;
        }

        public abstract int Count { get; }

        public abstract Point ItemSize { get; }

        /// <summary>
        /// Setting it starts the spin, shows the item's description and raises the select callback.
        /// </summary>
        public int Selected
        {
            get { return selected; }
            set
            {
                // Setting the same index again resets spinTicks but starts no spin, and the select
                // callback still fires.
                selectedLast = selected;
                selected = value;
                spinTicks = 0f;
                spinning = selectedLast != selected;

                if (description != null && selected >= 0 && selected < itemDescriptions.Count)
                    description.Caption = itemDescriptions[selected];

                if (selectCallback != null)
                    selectCallback(selected);
            }
        }

        public List<ItemFlags> ItemStates
        {
            get { return itemStates; }
        }

        public List<string> ItemDescriptions
        {
            get { return itemDescriptions; }
        }

        public List<object> ItemObjects
        {
            get { return itemObjects; }
        }

        /// <summary>
        /// Text that shows the description of the selected item.
        /// </summary>
        public Text Description
        {
            get { return description; }
            set { description = value; }
        }

        public OrientationType Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public float Spacer
        {
            get { return spacer; }
            set { spacer = value; }
        }

        public Color ActiveColor
        {
            get { return activeColor; }
            set { activeColor = value; }
        }

        public Color InactiveColor
        {
            get { return inactiveColor; }
            set { inactiveColor = value; }
        }

        public Color ActiveDisabledColor
        {
            get { return activeDisabledColor; }
            set { activeDisabledColor = value; }
        }

        public Color InactiveDisabledColor
        {
            get { return inactiveDisabledColor; }
            set { inactiveDisabledColor = value; }
        }

        public float ActiveScale
        {
            get { return activeScale; }
            set { activeScale = value; }
        }

        public float InactiveScale
        {
            get { return inactiveScale; }
            set { inactiveScale = value; }
        }

        public void DisableItem(int index, bool disabled)
        {
            // Assigns the whole flag value, so clearing Disabled also clears any other flags on
            // that item.
            itemStates[index] = disabled ? ItemFlags.Disabled : ItemFlags.None;
        }

        public bool IsItemDisabled(int index)
        {
            return (itemStates[index] & ItemFlags.Disabled) != 0;
        }

        public bool IsItemVisible(int index)
        {
            // Only a range check against Count; it takes no account of the scroll position or the
            // widget bounds.
            return index >= 0 && index < Count;
        }

        public void Decrement()
        {
            // At index 0 it neither moves nor plays the sound.
            if (selected <= 0)
                return;

            Selected = selected - 1;

            if (!string.IsNullOrEmpty(soundDecrement))
                GameManager.Instance.AudioManager.Play2D(soundDecrement);
        }

        public void Increment()
        {
            // With Count 0 the test becomes selected >= -1, so an empty list never moves.
            if (selected >= Count - 1)
                return;

            Selected = selected + 1;

            if (!string.IsNullOrEmpty(soundIncrement))
                GameManager.Instance.AudioManager.Play2D(soundIncrement);
        }

        /// <summary>
        /// Chooses the selected item: raises the action callback unless the item is disabled.
        /// </summary>
        public void Select()
        {
            // The range test runs first, so IsItemDisabled never indexes ItemStates with an
            // out-of-range value.
            if (selected < 0 || selected >= Count || IsItemDisabled(selected))
                return;

            if (actionCallback != null)
                actionCallback(selected);
        }

        /// <summary>
        /// Colour and scale of an item: active for the selected one, inactive for the others,
        /// blended while the list spins; disabled items use the disabled colours.
        /// </summary>
        protected void GetItemLook(int index, out Color color, out float scale)
        {
            Color active = IsItemDisabled(index) ? activeDisabledColor : activeColor;
            Color inactive = IsItemDisabled(index) ? inactiveDisabledColor : inactiveColor;

            // While a spin runs, the new item blends from inactive to active and the previous one
            // from active to inactive by spinTicks; at spinTicks 0.5 both sit halfway. When no
            // spin runs, spinTicks is 0, so the selected item is fully active and all the others
            // are inactive.
            if (index == selected)
            {
                color = spinTicks != 0f ? MathUtils.Interpolate(inactive, active, spinTicks) : active;
                scale = spinTicks != 0f ? MathUtils.Interpolate(inactiveScale, activeScale, spinTicks) : activeScale;
            }
            else if (index == selectedLast && spinTicks != 0f)
            {
                color = MathUtils.Interpolate(active, inactive, spinTicks);
                scale = MathUtils.Interpolate(activeScale, inactiveScale, spinTicks);
            }
            else
            {
                color = inactive;
                scale = inactiveScale;
            }
        }

        /// <summary>
        /// Horizontal alignment of text items: the font's left or right in a vertical list,
        /// otherwise centred.
        /// </summary>
        protected TextAlignmentFlags GetItemAlignment(TextAlignmentFlags fontAlignment)
        {
            // Only the Left and Right bits of the font's alignment are kept. Left|Top in a
            // vertical list gives Left, while any horizontal list, or a font with neither bit,
            // gives CenterHorizontal.
            TextAlignmentFlags alignment = fontAlignment & (TextAlignmentFlags.Left | TextAlignmentFlags.Right);
            if (alignment == TextAlignmentFlags.None || orientation == OrientationType.Horizontal)
                alignment = TextAlignmentFlags.CenterHorizontal;
            return alignment;
        }

        /// <summary>
        /// Position of the item after the one at position, along the orientation.
        /// </summary>
        protected Vector2 GetNextItemPosition(Vector2 position)
        {
            Point size = ItemSize;
            // Each step is one item size plus the spacer. With ItemSize 100×40 and Spacer 10, a
            // vertical list moves Y by 50.
            if (orientation == OrientationType.Horizontal)
                position.X += size.X + spacer;
            else
                position.Y += size.Y + spacer;
            return position;
        }

        /// <summary>
        /// Centre of the first item of a text list in the widget: on the spin axis the list centre
        /// shifted by the spin, across it placed by the alignment.
        /// </summary>
        protected Vector2 GetFirstItemPosition(TextAlignmentFlags alignment)
        {
            RectangleFP absolute = Absolute;
            Vector2 position = new Vector2(absolute.X + absolute.Width / 2f, absolute.Y + absolute.Height / 2f);

            // Subtracting the spin shift moves the first item back so that the selected one lands
            // on the centre. At index 2 with a 50-unit pitch, spinPosition is 100 and the first
            // item sits 100 before the centre.
            if (orientation == OrientationType.Horizontal)
            {
                position.X -= spinPosition;
            }
            else
            {
                position.Y -= spinPosition;
                // Across the spin axis, a left or right alignment pins X to that edge of the area
                // instead of its centre.
                if ((alignment & TextAlignmentFlags.Left) != 0)
                    position.X = absolute.X;
                else if ((alignment & TextAlignmentFlags.Right) != 0)
                    position.X = absolute.X + absolute.Width;
            }
            return position;
        }

        /// <summary>
        /// Distance from the first item to the item at index along the orientation.
        /// </summary>
        private float GetSpinOffset(int index)
        {
            // An empty list gives no shift, so spinPosition stays 0.
            if (Count == 0)
                return 0f;

            Point size = ItemSize;
            // The pitch matches GetNextItemPosition, so the offset of index n is exactly the
            // distance of the n-th item from the first.
            return index * ((orientation == OrientationType.Horizontal ? size.X : size.Y) + spacer);
        }

        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
            {
                string key, value;
                for (int i = 0; i < arguments.Length; i++)
                {
                    // Arguments that are not key/value pairs are ignored, and so are unrecognised
                    // keys.
                    if (!StringUtils.GetKeyValue(arguments[i], out key, out value))
                        continue;

                    switch (key)
                    {
                        case "Orientation":
                            // Enum.Parse matches the name case-insensitively and throws
                            // ArgumentException for a name that OrientationType does not have.
                            Orientation = (OrientationType)Enum.Parse(typeof(OrientationType), value, true);
                            break;
                        case "Spacer":
                            Spacer = StringUtils.ToFloat(value);
                            break;
                        case "ActiveColor":
                            ActiveColor = StringUtils.ToColor(value, ' ');
                            break;
                        case "InactiveColor":
                            InactiveColor = StringUtils.ToColor(value, ' ');
                            break;
                        case "ActiveDisabledColor":
                            ActiveDisabledColor = StringUtils.ToColor(value, ' ');
                            break;
                        case "InactiveDisabledColor":
                            InactiveDisabledColor = StringUtils.ToColor(value, ' ');
                            break;
                        case "ActiveScale":
                            ActiveScale = StringUtils.ToFloat(value);
                            break;
                        case "InactiveScale":
                            InactiveScale = StringUtils.ToFloat(value);
                            break;
                        case "soundDecrement":
                            soundDecrement = value;
                            break;
                        case "soundIncrement":
                            soundIncrement = value;
                            break;
                        case "Descriptions":
                            // A later Descriptions argument replaces the list rather than
                            // extending it: "A|B" gives two entries, at index 0 and 1.
                            itemDescriptions.Clear();
                            itemDescriptions.AddRange(value.Split('|'));
                            break;
                        case "Indicator":
                            indicator = contentManager.Load<Texture2D>(value);
                            break;
                    }
                }
            }

            base.LoadContent(contentManager);
        }

        public override void UnloadContent()
        {
            indicator = null;
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (spinning)
            {
                // The step is the elapsed seconds over SpinTime. At about 16.7 ms a frame that is
                // roughly 0.083, so a spin lasts about twelve frames.
                spinTicks += (float)(gameTime.ElapsedGameTime.TotalSeconds / SpinTime);
                if (spinTicks >= 1f)
                {
                    // Ending the spin resets spinTicks to 0, which GetItemLook reads as no spin in
                    // progress.
                    spinTicks = 0f;
                    spinning = false;
                }
            }

            // During a spin the shift blends from the previous item's offset to the selected
            // one's. Otherwise it snaps to the selected offset, which also picks up any change to
            // Count or ItemSize.
            spinPosition = spinning
                ? MathUtils.Interpolate(GetSpinOffset(selectedLast), GetSpinOffset(selected), spinTicks)
                : GetSpinOffset(selected);

            base.Update(gameTime);
        }

        /// <summary>
        /// Starts the list's shader, if it has one, for the items drawn after it.
        /// </summary>
        protected void PreDraw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            // Begin happens here but the matching End is in Draw, so the items a subclass draws
            // between the two calls use the shader.
            if (Shader != null)
                Shader.Begin();
        }

        /// <summary>
        /// Draws the indicator texture, if any, left of the centre of the list.
        /// </summary>
        protected void DrawIndicator(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (indicator == null)
                return;

            RectangleFP absolute = Absolute;
            // The indicator's right edge touches the area's left edge, and it is centred
            // vertically. An area height of 40 and an indicator height of 16 give a Y offset of
            // 12.
            Vector2 position = new Vector2(absolute.X - indicator.Width, absolute.Y + (absolute.Height - indicator.Height) / 2f);
            batch.Draw(indicator, (position * scale) + offset, null, GetFaded(Color, alpha), 0f, Vector2.Zero, scale, Effects, Layer);
        }

        /// <summary>
        /// Ends the shader started by PreDraw and draws the child widgets.
        /// </summary>
        protected override void Draw(SpriteBatch batch, Vector2 scale, Vector2 offset, byte alpha)
        {
            if (IsVisible && Shader != null)
                Shader.End();

            // Child widgets are drawn after the shader ends, so they are not drawn with it.
            base.Draw(batch, scale, offset, alpha);
        }

        protected override bool Disposing()
        {
            // Clearing both callbacks and the description means later Select or Selected calls
            // raise nothing and leave no caption to update.
            actionCallback = null;
            selectCallback = null;
            description = null;
            return base.Disposing();
        }
    }
}
