namespace Elder.Core.Input
{
    /// <summary>
    /// The GUI input of one frame, shared by the screens: once a screen has handled it, the
    /// screens updated after it in the same frame raise no input events. Reset each frame by the
    /// ScreenManager.
    /// </summary>
    public class GuiInputState
    {
        private bool isHandled;

        public bool IsHandled
        {
            get { return isHandled; }
            set { isHandled = value; }
        }

        public void Reset()
        {
            isHandled = false;
        }
    }
}
