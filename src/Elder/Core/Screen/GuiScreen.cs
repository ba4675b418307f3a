/*
 * Hosts a widget tree under one Interface root and turns player one's named keyboard and game pad
 * inputs into events. Each Update first updates the widgets, then claims the GuiInputState shared
 * through the ScreenManager. Once one screen marks that state handled, screens updated after it in
 * the same frame skip their input. Draw can darken the screens below with a 1x1 texture made in
 * LoadContent, then draws the widgets with the transition zoom, offset and alpha. The input
 * bindings are made in the constructor, before any Update reads them.
 */
using System;
using Elder.Core.Geometry;
using Elder.Core.Input;
using Elder.Core.Interface;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Elder.Core.Screen
{
    /// <summary>
    /// A screen of widgets. While it has the focus it turns the GUI input (keyboard, and game pad
    /// one) into its On*Pressed events: arrows / pad / left thumb stick (with UseLeftThumb) for
    /// the directions, pad A or key A, pad B or key B (keys not while IgnoreA/BKey), Enter or pad
    /// Start, Escape, pad Back, Space (the Back key is left to text input).
    /// </summary>
    public class GuiScreen : ScreenBase
    {
        public delegate void ActionCallback();

        /// <summary>
        /// Root of the widget tree, named after the runtime type of the screen and built without
        /// arguments, so its LoadContent keeps the Relative rectangle that LoadContent here sets.
        /// </summary>
        private Elder.Core.Interface.Interface ui;
        private Texture2D fadeTexture;
        private string soundExit;
        private bool ignoreAKey, ignoreBKey, ignoreXKey, ignoreYKey;
        private bool useLeftThumb, fadeBackBuffer;

        public event ActionCallback OnUpPressed;
        public event ActionCallback OnDownPressed;
        public event ActionCallback OnLeftPressed;
        public event ActionCallback OnRightPressed;
        public event ActionCallback OnAPressed;
        public event ActionCallback OnBPressed;
        public event ActionCallback OnEnterPressed;
        public event ActionCallback OnEscapePressed;
        public event ActionCallback OnBackPressed;
        public event ActionCallback OnSpacePressed;

        public GuiScreen(GameBase game)
            : base(game)
        {
            // GetType().Name gives the derived class name, for example "SelectionDialog".
            ui = new Elder.Core.Interface.Interface(GetType().Name, null);
            ui.PostProcessors = new Elder.Core.PostProcessor.PostProcessorManager();
            RegisterActions(GameManager.Instance.InputManager);
        }

        /// <summary>
        /// XACT cue played when the screen exits; empty for none.
        /// </summary>
        public string SoundExit
        {
            get { return soundExit; }
            set { soundExit = value; }
        }

        public bool IgnoreAKey
        {
            get { return ignoreAKey; }
            set { ignoreAKey = value; }
        }

        public bool IgnoreBKey
        {
            get { return ignoreBKey; }
            set { ignoreBKey = value; }
        }

        public bool IgnoreXKey
        {
            get { return ignoreXKey; }
            set { ignoreXKey = value; }
        }

        public bool IgnoreYKey
        {
            get { return ignoreYKey; }
            set { ignoreYKey = value; }
        }

        /// <summary>
        /// Lets the left thumb stick move like the directional pad.
        /// </summary>
        public bool UseLeftThumb
        {
            get { return useLeftThumb; }
            set { useLeftThumb = value; }
        }

        /// <summary>
        /// Darkens what is drawn below the screen.
        /// </summary>
        public bool FadeBackBuffer
        {
            get { return fadeBackBuffer; }
            set { fadeBackBuffer = value; }
        }

        public void AddWidget(WidgetBase widget)
        {
            ui.AddWidget(widget);
        }

        /// <summary>
        /// Binds the GUI input names; binding again only assigns the same signals.
        /// </summary>
        private static void RegisterActions(InputManager input)
        {
            Bind(input, "GuiUp", Keys.Up);
            Bind(input, "GuiDown", Keys.Down);
            Bind(input, "GuiLeft", Keys.Left);
            Bind(input, "GuiRight", Keys.Right);
            Bind(input, "GuiKeyA", Keys.A);
            Bind(input, "GuiKeyB", Keys.B);
            Bind(input, "GuiEnter", Keys.Enter);
            Bind(input, "GuiEscape", Keys.Escape);
            Bind(input, "GuiSpace", Keys.Space);
            Bind(input, "GuiPadUp", SignalType.Digital, GamePadSignal.DigitalPadUp);
            Bind(input, "GuiPadDown", SignalType.Digital, GamePadSignal.DigitalPadDown);
            Bind(input, "GuiPadLeft", SignalType.Digital, GamePadSignal.DigitalPadLeft);
            Bind(input, "GuiPadRight", SignalType.Digital, GamePadSignal.DigitalPadRight);
            Bind(input, "GuiPadA", SignalType.Digital, GamePadSignal.ButtonA);
            Bind(input, "GuiPadB", SignalType.Digital, GamePadSignal.ButtonB);
            Bind(input, "GuiPadStart", SignalType.Digital, GamePadSignal.ButtonStart);
            Bind(input, "GuiPadBack", SignalType.Digital, GamePadSignal.ButtonBack);
            Bind(input, "GuiThumbX", SignalType.Analog, GamePadSignal.ThumbStickLeftX);
            Bind(input, "GuiThumbY", SignalType.Analog, GamePadSignal.ThumbStickLeftY);
        }

        private static void Bind(InputManager input, string name, Keys key)
        {
            input.Add(PlayerIndex.One, name, SignalType.Digital, true);
            input.Assign(PlayerIndex.One, name, SignalType.Digital, key);
        }

        private static void Bind(InputManager input, string name, SignalType type, GamePadSignal signal)
        {
            input.Add(PlayerIndex.One, name, type, true);
            input.Assign(PlayerIndex.One, name, type, signal);
        }

        private static bool Pressed(InputManager input, string name)
        {
            // A state above zero counts as pressed; the analog thumb names are read directly in
            // Update instead.
            return input.GetStateOnce(PlayerIndex.One, name) > 0f;
        }

        private static void Raise(bool pressed, ActionCallback callback)
        {
            // A null callback means no handler is subscribed, so nothing is raised.
            if (pressed && callback != null)
                callback();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The widgets are laid out on the base screen size.
            Elder.Core.Graphic.RenderContext context = GameManager.Instance.RenderContext;
            // This is set before ui.LoadContent so percentage layouts resolve against it. With a
            // base of 1280 by 720, "Position=10% 45%" lands at (128, 324).
            ui.Relative = new RectangleFP(0, 0, context.ScreenWidthBase, context.ScreenHeightBase);

            GraphicsDevice device = context.GraphicDevice;
            // A single white texel that Draw stretches over the screen and tints black.
            fadeTexture = new Texture2D(device, 1, 1, 1, TextureUsage.None, SurfaceFormat.Color);
            fadeTexture.SetData(new Color[] { Color.White });

            ui.LoadContent(ContentManager);
        }

        public override void UnloadContent()
        {
            ui.UnloadContent();

            // The field is set to null so Draw skips the fade after unloading and a second
            // UnloadContent does not dispose the texture again.
            if (fadeTexture != null)
                fadeTexture.Dispose();
            fadeTexture = null;

            base.UnloadContent();
        }

        /// <summary>
        /// Updates the widgets, then, if the screen has the focus and no screen handled this
        /// frame's input yet, raises the events of the input pressed in this frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Widgets update before the input checks, so animations keep running while the screen
            // has no focus or another screen took the input.
            ui.Update(gameTime);

            GuiInputState state = GameManager.Instance.ScreenManager.GetInputState();
            // An inactive screen returns before marking the state, so it never blocks the input of
            // a screen updated after it.
            if (!IsActive || state.IsHandled)
                return;
            state.IsHandled = true;

            InputManager input = GameManager.Instance.InputManager;
            // Thumb stick values are read only with UseLeftThumb; otherwise both stay 0 and never
            // count as a direction.
            float thumbX = useLeftThumb ? input.GetStateOnce(PlayerIndex.One, "GuiThumbX") : 0f;
            float thumbY = useLeftThumb ? input.GetStateOnce(PlayerIndex.One, "GuiThumbY") : 0f;

            // The non-short-circuit | queries every input name each frame, even when an earlier
            // one already reads as pressed. Any nonzero thumb value counts, with negative Y as up
            // and positive Y as down.
            bool up = Pressed(input, "GuiUp") | Pressed(input, "GuiPadUp") | thumbY < 0f;
            bool down = Pressed(input, "GuiDown") | Pressed(input, "GuiPadDown") | thumbY > 0f;
            bool left = Pressed(input, "GuiLeft") | Pressed(input, "GuiPadLeft") | thumbX < 0f;
            bool right = Pressed(input, "GuiRight") | Pressed(input, "GuiPadRight") | thumbX > 0f;
            // Here && is used, so while IgnoreAKey is set the A key is not queried at all and only
            // pad A counts.
            bool a = Pressed(input, "GuiPadA") | (!ignoreAKey && Pressed(input, "GuiKeyA"));
            bool b = Pressed(input, "GuiPadB") | (!ignoreBKey && Pressed(input, "GuiKeyB"));
            bool enter = Pressed(input, "GuiEnter") | Pressed(input, "GuiPadStart");
            bool escape = Pressed(input, "GuiEscape");
            bool back = Pressed(input, "GuiPadBack");
            bool space = Pressed(input, "GuiSpace");

            // Every pressed input raises its event in this fixed order, so several handlers can
            // run in one frame, for example for both A and Enter.
            Raise(up, OnUpPressed);
            Raise(down, OnDownPressed);
            Raise(left, OnLeftPressed);
            Raise(right, OnRightPressed);
            Raise(a, OnAPressed);
            Raise(b, OnBPressed);
            Raise(enter, OnEnterPressed);
            Raise(escape, OnEscapePressed);
            Raise(back, OnBackPressed);
            Raise(space, OnSpacePressed);
        }

        public override void Draw(GameTime gameTime)
        {
            if (fadeBackBuffer && fadeTexture != null)
            {
                Elder.Core.Graphic.RenderContext context = GameManager.Instance.RenderContext;
                // ScreenScale is the batch transform, so the rectangle below is given in base
                // screen units.
                context.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, context.ScreenScale);
                // The overlay's alpha is half of TransitionAlpha, truncated: 255 gives 127 and 100
                // gives 50.
                context.SpriteBatch.Draw(fadeTexture, new Rectangle(0, 0, context.ScreenWidthBase, context.ScreenHeightBase), new Color(Color.Black, (byte)(TransitionAlpha / 2)));
                context.SpriteBatch.End();
                context.SetRenderState(Elder.Core.Graphic.RenderStates.SpriteBatch, false);
            }

            // The widgets are drawn after the overlay, so they appear above the darkening.
            ui.Draw(TransitionZoom, TransitionOffset, TransitionAlpha);
        }

        /// <summary>
        /// Plays SoundExit, then exits.
        /// </summary>
        public override void Exit()
        {
            // A null or empty cue plays nothing, and the sound starts before the base exit runs.
            if (!string.IsNullOrEmpty(soundExit))
                GameManager.Instance.AudioManager.Play2D(soundExit);

            base.Exit();
        }

        protected override bool Disposing()
        {
            // The widget tree is disposed before the base screen, through the root's recursive
            // Disposing.
            ui.Dispose();
            return base.Disposing();
        }
    }
}
