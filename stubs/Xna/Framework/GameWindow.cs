// Part of the XNA 3.1 stand-in (stubs/Xna): GameWindow, the Windows Forms window the game runs in.
using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        readonly Game game;
        /// <summary>
        /// Unlike XNA's GameWindow, this stub has no Title or AllowUserResizing property. These two
        /// fields can therefore only be changed from inside this stub.
        /// </summary>
        string title;
        bool allowUserResizing;
        internal GameForm Form;

        internal GameWindow(Game game)
        {
            this.game = game;
            title = (Assembly.GetEntryAssembly()?.GetName().Name) ?? string.Empty;
        }

        // Client area in screen coordinates; without a window, the back-buffer size at (0, 0).
        public Rectangle ClientBounds
        {
            get
            {
                if (Form == null || Form.IsDisposed)
                {
                    game.GetBackBufferSize(out int w, out int h);
                    return new Rectangle(0, 0, w, h);
                }
                System.Drawing.Point origin = Form.PointToScreen(System.Drawing.Point.Empty);
                System.Drawing.Size size = Form.ClientSize;
                return new Rectangle(origin.X, origin.Y, size.Width, size.Height);
            }
        }

        public event EventHandler ClientSizeChanged;

        internal void OpenForm(int width, int height)
        {
            Form = new GameForm(game) { Text = title, ClientSize = new System.Drawing.Size(width, height) };
            Form.ApplyResizing(allowUserResizing);
            Form.ClientSizeChanged += (s, e) => ClientSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void CloseForm()
        {
            if (Form == null) return;
            if (!Form.IsDisposed) { Form.ClosingByGame = true; Form.Close(); Form.Dispose(); }
            Form = null;
        }
    }

    // The window: forwards its key and mouse events to Keyboard and Mouse, and its state to the game.
    internal sealed class GameForm : Form
    {
        readonly Game game;
        internal bool ClosingByGame;
        internal bool WasClosed;

        internal GameForm(Game game)
        {
            this.game = game;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            BackColor = System.Drawing.Color.Black;
        }

        internal void ApplyResizing(bool allow)
        {
            FormBorderStyle = allow ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            MaximizeBox = allow;
        }

        protected override bool IsInputKey(System.Windows.Forms.Keys keyData) => true;

        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData) => false;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            Keyboard.SetFromWindow(e.KeyCode, true);
            e.Handled = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            Keyboard.SetFromWindow(e.KeyCode, false);
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); Mouse.SetFromWindow(e.X, e.Y, null, false, 0); }
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); Mouse.SetFromWindow(e.X, e.Y, e.Button, true, 0); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); Mouse.SetFromWindow(e.X, e.Y, e.Button, false, 0); }
        protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); Mouse.SetFromWindow(e.X, e.Y, null, false, e.Delta); }

        protected override void OnActivated(EventArgs e) { base.OnActivated(e); game.SetActive(true); }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Keyboard.ReleaseAll();
            Mouse.ReleaseButtons();
            game.SetActive(false);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && !ClosingByGame) game.Exit();
        }

        protected override void OnFormClosed(FormClosedEventArgs e) { base.OnFormClosed(e); WasClosed = true; }
    }
}
