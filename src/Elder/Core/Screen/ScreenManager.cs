/*
 * Keeps an ordered stack of screens, loading a screen's content on add when a graphics device
 * exists and unloading and disposing it on removal. Update walks a snapshot of the stack from top
 * to bottom, telling each screen whether a screen above already took focus or covers it, while
 * Draw renders from bottom to top and skips hidden screens. LoadContent must run before
 * UnloadContent, because it creates the shared content manager. Disposing the manager removes
 * every screen.
 */
namespace Elder.Core.Screen
{
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    using Elder.Core.Input;

    public partial class ScreenManager : IDisposable
    {
        /// <summary>
        /// Reset at the start of every Update and handed out internally through GetInputState.
        /// </summary>
        GuiInputState guiInputState;
        ContentManager contentManager;
        List<ScreenBase> screens;
        /// <summary>
        /// Scratch list that Update refills each call; Remove also drops a screen from it, so a
        /// screen removed mid-pass is not updated later in that pass.
        /// </summary>
        List<ScreenBase> screensToUpdate;

        [NonSerialized]
        bool disposed;

        #region Properties

        public ContentManager ContentManager { get { return contentManager; } }

        public List<ScreenBase> Screens { get { return screens; } }

        internal GuiInputState GetInputState() { return guiInputState; }

        #endregion

        #region Initialization
        public ScreenManager()
        {
            guiInputState = new GuiInputState();
            screens = new List<ScreenBase>();
            screensToUpdate = new List<ScreenBase>();
        }

        public void Add(ScreenBase screen)
        {
            // Content loads here only when both the device manager and the device exist; otherwise
            // the screen is added unloaded, and a later LoadContent call loads every screen.
            if (GameManager.Instance.RenderContext.GraphicsDeviceManager != null)
            {
                if (GameManager.Instance.RenderContext.GraphicDevice != null)
                {
                    screen.LoadContent();
                }
            }
            screens.Add(screen);
        }

        public void Remove(ScreenBase screen)
        {
            if (GameManager.Instance.RenderContext.GraphicsDeviceManager != null)
            {
                if (GameManager.Instance.RenderContext.GraphicDevice != null)
                {
                    screen.UnloadContent();
                }
            }

            screens.Remove(screen);
            screensToUpdate.Remove(screen);
            screen.Dispose();
        }

        public void RemoveAll()
        {
            // Runs backwards because Remove shrinks the list, so the indices not yet visited stay
            // valid.
            for (int i = screens.Count - 1; i >= 0; --i)
            {
                Remove(screens[i]);
            }
            screens.Clear();
            screensToUpdate.Clear();
        }

        public void RemoveAllExcept(ScreenBase screen)
        {
            // Every entry equal to the kept screen survives; if it is not in the list, all screens
            // are removed.
            for (int i = screens.Count - 1; i >= 0; --i)
            {
                if (screens[i] == screen)
                    continue;
                Remove(screens[i]);
            }
        }

        public ScreenBase[] GetScreens()
        {
            return screens.ToArray();
        }

        #endregion

        #region ContentUpdate
        public void LoadContent()
        {
            if (contentManager == null)
            {
                // Created only once and reused across repeated LoadContent calls.
                contentManager = new ContentManager(
                    GameManager.Instance.Game.Services);
            }
            for (int i = 0; i < screens.Count; ++i)
            {
                screens[i].LoadContent();
            }
        }

        public void UnloadContent()
        {
            contentManager.Unload();
            for (int i = 0; i < screens.Count; ++i)
            {
                screens[i].UnloadContent();
            }
        }
        #endregion

        #region GameUpdate&Render

        public void Draw(GameTime gameTime)
        {
            ScreenBase screen;
            // Index 0 draws first, so later screens paint over earlier ones.
            for (int i = 0; i < screens.Count; i++)
            {
                screen = screens[i];
                if (screen.State == ScreenState.Hidden)
                    continue;
                screen.Draw(gameTime);
            }
        }

        public void Update(GameTime gameTime)
        {
            guiInputState.Reset();

            // Copies the list so that screens added during this pass are not updated until the
            // next call.
            screensToUpdate.Clear();
            for (int i = 0; i < screens.Count; ++i)
            {
                screensToUpdate.Add(screens[i]);
            }

            // If the game is minimized or unfocused no screen gets the focus
            bool otherScreenHasFocus = !GameManager.Instance.Activated;
            bool otherScreenCoversScreen = false;

            // Begin our Update process.
            while (screensToUpdate.Count > 0)
            {
                // Pops from the end, so the topmost screen is handled first. For example, with
                // [game, popup] an active popup takes focus but does not cover, so the game then
                // gets hasFocus true and covers false.
                ScreenBase screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, otherScreenCoversScreen);

                if (screen.State == ScreenState.Entering
                    || screen.State == ScreenState.Active
                    || screen.ForceUpdate)
                {
                    // A ForceUpdate screen updates even without focus, and it still takes focus
                    // from the screens below it.
                    if (!otherScreenHasFocus || screen.ForceUpdate)
                    {
                        screen.Update(gameTime);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                    {
                        otherScreenCoversScreen = true;
                    }
                }
            }
        }
        #endregion

        #region IDisposable
        public bool IsDisposed
        {
            get { return disposed; }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                // The flag comes from Disposing's return value, so an override that returns false
                // lets a later Dispose call try again.
                disposed = Disposing();
            }
            GC.SuppressFinalize(this);
        }

        protected virtual bool Disposing()
        {
            // Shutdown the UI System
            RemoveAll();
            return true;
        }
        #endregion
    }
}
