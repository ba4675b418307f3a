namespace Elder.Core.Interface
{
    /// <summary>
    /// A button of a ButtonList: highlighted while selected; Press raises OnPressed.
    /// </summary>
    public class ButtonBase : WidgetBase
    {
        public delegate void ActionCallback();

        /// <summary>
        /// Raised when the button is pressed.
        /// </summary>
        public event ActionCallback OnPressed;

        private bool selected;

        public ButtonBase(string name, string[] arguments)
            : base(name, arguments)
        {
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public override int TypeId
        {
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Presses the button.
        /// </summary>
        public void Press()
        {
            if (OnPressed != null)
                OnPressed();
        }

        protected override bool Disposing()
        {
            OnPressed = null;
            return base.Disposing();
        }
    }
}
