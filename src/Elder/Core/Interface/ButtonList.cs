using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Helper;
using App.Security;

namespace Elder.Core.Interface
{
    /// <summary>
    /// Creates a widget list that uses buttons.
    /// </summary>
    public class ButtonList : WidgetBase
    {
        /// <summary> Gets or sets sound for Decrement action. </summary>
        public string SoundDecrement { get; set; }
        /// <summary> Gets or sets sound for Increment action. </summary>
        public string SoundIncrement { get; set; }
        /// <summary> Gets or sets sound for Select action. </summary>
        public string SoundSelect { get; set; }
        /// <summary> Gets or sets the index of the currently selected button. </summary>
        public int Selected
        {
            get { return mSelected; }
            set
            {
                // Clears the old highlight before storing the new index; the value is not
                // range-checked, so an index outside 0..Count-1 throws after the old button has
                // already been unhighlighted.
                mButtons[mSelected].Selected = false;
                mButtons[mSelected = value].Selected = true;
            }
        }
        /// <summary> Gets the number of buttons in the list. </summary>
        public int Count
        {
            get { return mButtons.Count; }
        }

        private List<ButtonBase> mButtons;
        private int mSelected;
        /// <summary> Creates an empty button list. </summary>
        public ButtonList(string name, string[] arguments)
            : base(name, arguments)
        {
            mButtons = new List<ButtonBase>();
        }
        /// <summary> Adds a button to the button list. </summary>
        public void AddButton(ButtonBase button)
        {
            // Duplicates are ignored so a button is never registered as a widget twice.
            if (mButtons.Contains(button))
                return;
            AddWidget(button);
            mButtons.Add(button);
        }
        /// <summary> Decrements the selected button. </summary>
        public void Decrement()
        {
            // Stops at the first button without wrapping; no sound plays when the highlight cannot
            // move.
            if (mSelected <= 0)
                return;
            mButtons[mSelected].Selected = false;
            mSelected--;
            mButtons[mSelected].Selected = true;
            if (string.IsNullOrEmpty(SoundDecrement))
                return;
            GameManager.Instance.AudioManager.Play2D(SoundDecrement);
        }
        /// <summary> Increments the selected button. </summary>
        public void Increment()
        {
            // Stops at the last button without wrapping; with one or zero buttons this always
            // returns.
            if (mSelected >= mButtons.Count - 1)
                return;
            mButtons[mSelected].Selected = false;
            mSelected++;
            mButtons[mSelected].Selected = true;
            if (string.IsNullOrEmpty(SoundIncrement))
                return;
            GameManager.Instance.AudioManager.Play2D(SoundIncrement);
        }
        /// <summary> Removes a button from the button list. </summary>
        public void RemoveButton(ButtonBase button)
        {
            // The highlight index follows its button; removing the highlighted button hands its
            // highlight to the one that takes its place, or to the new last one.
            int index = mButtons.IndexOf(button);
            if (index < 0)
                return;
            bool wasSelected = index == mSelected;
            RemoveWidget(button);
            mButtons.RemoveAt(index);
            if (index < mSelected || (mSelected == mButtons.Count && mSelected > 0))
                mSelected--;
            if (wasSelected && mButtons.Count > 0)
                mButtons[mSelected].Selected = button.Selected;
        }
        /// <summary> Selects the currently highlighted button. </summary>
        public void Select()
        {
            // Throws if the list is empty, since index 0 does not exist; the sound plays only
            // after the button's action has run.
            mButtons[mSelected].Press();
            if (string.IsNullOrEmpty(SoundSelect))
                return;
            GameManager.Instance.AudioManager.Play2D(SoundSelect);
        }
        /// <summary><see cref="WidgetBase.TypeId"/></summary>
        public override int TypeId { get { return GetType().Name.GetHashCode(); } }
        /// <summary><see cref="WidgetBase.TypeName"/></summary>
        public override string TypeName { get { return GetType().Name; } }
        /// <summary><see cref="WidgetBase.LoadContent(ContentManager)"/></summary>
        public override void LoadContent(ContentManager contentManager)
        {
            string key, value;
            int i = 0;

            if (arguments != null && arguments.Length > 0)
            {
                while (i < arguments.Length)
                {
                    if (StringUtils.GetKeyValue(arguments[i], out key, out value))
                    {
                        // Only the first matching key applies to each argument. The combined key
                        // sets both Decrement and Increment sounds, and a later argument with a
                        // single-direction key overrides just that one, so argument order decides
                        // the result.
                        if (key == StringDecryptor.DecryptString2(8772))
                            SoundDecrement = SoundIncrement = value;
                        else if (key == StringDecryptor.DecryptString2(8776))
                            SoundIncrement = value;
                        else if (key == StringDecryptor.DecryptString2(8780))
                            SoundDecrement = value;
                        else if (key == StringDecryptor.DecryptString2(8784))
                            SoundSelect = value;
                    }
                    i++;
                }
            }
            base.LoadContent(contentManager);
        }
        /// <summary><see cref="WidgetBase.Disposing"/></summary>
        protected override bool Disposing()
        {
            int i = 0;
            // Null entries are skipped so a button already cleared is not disposed twice.
            while (i < mButtons.Count)
            {
                if (mButtons[i] != null)
                {
                    mButtons[i].Dispose();
                    mButtons[i] = null;
                }
                i++;
            }

            // After this, every member that touches mButtons throws.
            mButtons = null;

            return base.Disposing();
        }
    }
}
