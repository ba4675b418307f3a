// Part of the XNA 3.1 stand-in (stubs/Xna): Game, the window and the fixed-step Update/Draw loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game : IDisposable
    {
        const int MaxCatchUpUpdates = 5;

        readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        readonly GameTime gameTime = new GameTime();
        readonly Stopwatch clock = new Stopwatch();
        TimeSpan lastRealTime, accumulated;
        /// <summary>
        /// This is fixed at XNA's default of 1/60 second. XNA exposes it as the settable
        /// TargetElapsedTime, but this stub has no such member, so it cannot be changed.
        /// </summary>
        TimeSpan targetElapsedTime = TimeSpan.FromTicks(166667);
        bool started, componentsInitialized, contentLoaded, exitRequested, exitingRaised;
        bool running, suppressDraw, isActive = true, disposed;

        public Game()
        {
            Services = new GameServiceContainer();
            Components = new GameComponentCollection();
            Components.ComponentAdded += (s, e) =>
            {
                if (componentsInitialized) e.GameComponent.Initialize();
                else notYetInitialized.Add(e.GameComponent);
            };
            Components.ComponentRemoved += (s, e) => notYetInitialized.Remove(e.GameComponent);
            Content = new ContentManager(Services);
            Window = new GameWindow(this);
        }

        ~Game() { Dispose(false); }

        public GameComponentCollection Components { get; }
        public GameServiceContainer Services { get; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; }
        public bool IsActive => isActive;
        public bool IsFixedTimeStep { get; set; } = true;
        public TimeSpan InactiveSleepTime { get; set; } = TimeSpan.FromMilliseconds(20);

        public GraphicsDevice GraphicsDevice =>
            (Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService)?.GraphicsDevice;

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler Exiting;
        public event EventHandler Disposed;

        // Opens the window and runs the loop until Exit() or the window is closed.
        public void Run()
        {
            if (running) throw new InvalidOperationException("The game is already running.");
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            running = true;
            try
            {
                GetBackBufferSize(out int width, out int height);
                Window.OpenForm(width, height);
                GameForm form = Window.Form;
                Manager?.CreateDevice(form.Handle);
                form.Show();
                form.Activate();
                Application.DoEvents();

                StartGame();
                while (!exitRequested && !form.WasClosed && !form.IsDisposed)
                {
                    Application.DoEvents();
                    if (exitRequested || form.WasClosed || form.IsDisposed) break;
                    bool stepped = RunTick();
                    if (!isActive) Thread.Sleep(InactiveSleepTime);
                    else if (!stepped) Thread.Sleep(1);
                }
                RaiseExiting();
                EndRun();
                FinishContent();
            }
            finally
            {
                Window.CloseForm();
                running = false;
            }
        }

        // Stand-in only (no such member in XNA): steps the game without a window, for tests.
        // The first call creates the device and runs Initialize (components, then LoadContent);
        // every call then runs one Update and one Draw with a fixed step of TargetElapsedTime.
        public void RunOneFrame()
        {
            if (disposed) throw new ObjectDisposedException(GetType().Name);
            if (!started)
            {
                Manager?.CreateDevice(IntPtr.Zero);
                StartGame();
            }
            Step(targetElapsedTime, targetElapsedTime, false);
            DrawFrame();
        }

        public void Exit()
        {
            exitRequested = true;
            if (!running) RaiseExiting();  // no loop to end: the game ends here
        }

        protected virtual void Initialize()
        {
            InitializePendingComponents();
            if (GraphicsDevice != null && !contentLoaded)
            {
                contentLoaded = true;
                LoadContent();
            }
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void BeginRun() { }
        protected virtual void EndRun() { }
        protected virtual bool BeginDraw() => true;
        protected virtual void EndDraw() => GraphicsDevice?.Present();

        protected virtual void Update(GameTime gameTime)
        {
            // Snapshot in UpdateOrder (stable: ties keep insertion order), so components may change the collection.
            IUpdateable[] updateables = Components.OfType<IUpdateable>().OrderBy(u => u.UpdateOrder).ToArray();
            foreach (IUpdateable u in updateables)
                if (u.Enabled) u.Update(gameTime);
        }

        /// <summary>
        /// The base Draw here is empty, so drawable components are drawn only if a subclass draws
        /// them. XNA's Game.Draw draws its visible IDrawable components in DrawOrder.
        /// </summary>
        protected virtual void Draw(GameTime gameTime) { }

        protected virtual void OnActivated(object sender, EventArgs args) => Activated?.Invoke(this, args);
        protected virtual void OnDeactivated(object sender, EventArgs args) => Deactivated?.Invoke(this, args);
        protected virtual void OnExiting(object sender, EventArgs args) => Exiting?.Invoke(this, args);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            if (!disposing) return;
            FinishContent();
            foreach (IGameComponent c in Components.ToArray())
                (c as IDisposable)?.Dispose();
            Content?.Dispose();
            (Services.GetService(typeof(IGraphicsDeviceService)) as IDisposable)?.Dispose();
            Window.CloseForm();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        GraphicsDeviceManager Manager => Services.GetService(typeof(IGraphicsDeviceService)) as GraphicsDeviceManager;

        internal void GetBackBufferSize(out int width, out int height)
        {
            PresentationParameters pp = GraphicsDevice?.PresentationParameters;
            GraphicsDeviceManager m = Manager;
            width = pp?.BackBufferWidth ?? m?.PreferredBackBufferWidth ?? GraphicsDeviceManager.DefaultBackBufferWidth;
            height = pp?.BackBufferHeight ?? m?.PreferredBackBufferHeight ?? GraphicsDeviceManager.DefaultBackBufferHeight;
        }

        internal void SetActive(bool active)
        {
            if (isActive == active) return;
            isActive = active;
            if (active) OnActivated(this, EventArgs.Empty);
            else OnDeactivated(this, EventArgs.Empty);
        }

        void StartGame()
        {
            started = true;
            Initialize();
            InitializePendingComponents();  // components added after base.Initialize()
            componentsInitialized = true;
            BeginRun();
            clock.Restart();
            lastRealTime = TimeSpan.Zero;
            accumulated = TimeSpan.Zero;
        }

        void InitializePendingComponents()
        {
            while (notYetInitialized.Count > 0)
            {
                IGameComponent c = notYetInitialized[0];
                notYetInitialized.RemoveAt(0);
                c.Initialize();
            }
        }

        void FinishContent()
        {
            if (!contentLoaded) return;
            contentLoaded = false;
            UnloadContent();
        }

        void RaiseExiting()
        {
            if (exitingRaised) return;
            exitingRaised = true;
            OnExiting(this, EventArgs.Empty);
        }

        // One pass of the loop; returns whether an Update ran.
        bool RunTick()
        {
            if (!started) return false;
            TimeSpan now = clock.Elapsed;
            TimeSpan realElapsed = now - lastRealTime;
            lastRealTime = now;
            if (!IsFixedTimeStep)
            {
                Step(realElapsed, realElapsed, false);
                DrawFrame();
                return true;
            }
            accumulated += realElapsed;
            if (accumulated < targetElapsedTime) return false;
            int steps = 0;
            while (accumulated >= targetElapsedTime && steps < MaxCatchUpUpdates && !exitRequested)
            {
                accumulated -= targetElapsedTime;
                Step(targetElapsedTime, steps == 0 ? realElapsed : TimeSpan.Zero, steps > 0);
                steps++;
            }
            if (accumulated >= targetElapsedTime) accumulated = TimeSpan.Zero;  // too far behind: drop the rest
            if (!exitRequested) DrawFrame();
            return true;
        }

        void Step(TimeSpan elapsedGame, TimeSpan elapsedReal, bool slowly)
        {
            gameTime.ElapsedGameTime = elapsedGame;
            gameTime.TotalGameTime += elapsedGame;
            gameTime.ElapsedRealTime = elapsedReal;
            gameTime.TotalRealTime += elapsedReal;
            gameTime.IsRunningSlowly = slowly;
            Update(gameTime);
        }

        void DrawFrame()
        {
            // Nothing in this stub ever sets suppressDraw, so every frame is drawn. In XNA,
            // Game.SuppressDraw() sets it to skip the next draw.
            if (suppressDraw) { suppressDraw = false; return; }
            if (BeginDraw())
            {
                Draw(gameTime);
                EndDraw();
            }
        }
    }
}
