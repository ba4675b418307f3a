/*
 * Holds a selected index between 0 and Count - 1 for list widgets. Increment and Decrement move it
 * one step, refuse to pass either end, and play an optional sound only when they move. Select
 * passes the index to the callback given at construction. Subclasses supply Count and ItemSize and
 * do the drawing.
 */
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
    /// <summary>
    /// Base of the scrolling lists: a selection moved by Increment/Decrement and chosen by Select.
    /// Keys: soundIncrement, soundDecrement, ActiveColor, InactiveColor.
    /// </summary>
    public abstract class ListBase : WidgetBase
    {
        public delegate void ActionCallback(int index);

        /// <summary>
        /// selectedLast is the index from before the most recent change to Selected.
        /// </summary>
        protected int selected, selectedLast;
        protected string soundDecrement, soundIncrement;
        private ActionCallback actionCallback;
        private Color activeColor = Color.White, inactiveColor = Color.LightGray;

        protected ListBase(string name, string[] arguments, ActionCallback actionCallback)
            : base(name, arguments)
        {
            this.actionCallback = actionCallback;
        }

        public abstract int Count { get; }

        public abstract Point ItemSize { get; }

        public int Selected
        {
            get { return selected; }
            set
            {
                // The setter does no range check. Callers other than Increment and Decrement must
                // keep the value in range themselves, or Select will ignore it.
                selectedLast = selected;
                selected = value;
            }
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

        public virtual void Decrement()
        {
            // At index 0 nothing happens, not even the sound.
            if (selected <= 0)
                return;

            Selected = selected - 1;

            if (!string.IsNullOrEmpty(soundDecrement))
                GameManager.Instance.AudioManager.Play2D(soundDecrement);
        }

        public virtual void Increment()
        {
            // With Count 3, index 2 stops here. With Count 0 the test becomes selected >= -1,
            // which also returns.
            if (selected >= Count - 1)
                return;

            Selected = selected + 1;

            if (!string.IsNullOrEmpty(soundIncrement))
                GameManager.Instance.AudioManager.Play2D(soundIncrement);
        }

        /// <summary>
        /// Chooses the selected item: raises the action callback with its index.
        /// </summary>
        public void Select()
        {
            // The bounds check covers an index set directly through Selected, or one left out of
            // range after Count shrinks.
            if (actionCallback != null && selected >= 0 && selected < Count)
                actionCallback(selected);
        }

        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
            {
                string key, value;
                for (int i = 0; i < arguments.Length; i++)
                {
                    // Entries that are not key/value pairs are skipped, and so are unknown keys.
                    // Colours are parsed from space-separated text.
                    if (!StringUtils.GetKeyValue(arguments[i], out key, out value))
                        continue;

                    if (key == "soundDecrement")
                        soundDecrement = value;
                    else if (key == "soundIncrement")
                        soundIncrement = value;
                    else if (key == "ActiveColor")
                        ActiveColor = StringUtils.ToColor(value, ' ');
                    else if (key == "InactiveColor")
                        InactiveColor = StringUtils.ToColor(value, ' ');
                }
            }

            base.LoadContent(contentManager);
        }

        protected override bool Disposing()
        {
            // Dropping the callback makes any later Select do nothing.
            actionCallback = null;
            return base.Disposing();
        }
    }
}
