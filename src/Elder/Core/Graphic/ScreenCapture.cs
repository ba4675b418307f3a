/*
 * Saves the screen as an image once per press of the capture key. Each Update compares the key
 * with its state on the previous frame, so holding the key gives one capture; the back buffer is
 * resolved into a texture of its own size and saved in the directory passed to the constructor.
 */
#region Using Statements
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Elder.Core.Graphic
{
    public partial class ScreenCapture : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// Key state from the previous Update; a capture needs this to be false.
        /// </summary>
        bool _prevKeyState = false;
        Keys captureKey = Keys.F12;
        string screenshotDirectory;
        /// <summary>
        /// Starts at zero, so files are named 0.png, 1.png and so on, the extension being the
        /// lowercased format name.
        /// </summary>
        int counter;
        ImageFileFormat imageFormat = ImageFileFormat.Png;

        /// <summary>
        /// Saves the screen into the given directory.
        /// </summary>
        public ScreenCapture(Game game, string screenshotDirectory)
            : base(game)
        {
            this.screenshotDirectory = screenshotDirectory;
        }

        public override void Update(GameTime gameTime)
        {
            bool state;

            if (Keyboard.GetState().IsKeyDown(captureKey))
            {
                state = true;

                if (!_prevKeyState)
                {
                    try
                    {
                        using (ResolveTexture2D screenshot = new ResolveTexture2D(GameManager.Instance.RenderContext.GraphicDevice, GameManager.Instance.RenderContext.GraphicDevice.PresentationParameters.BackBufferWidth, GameManager.Instance.RenderContext.GraphicDevice.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color))
                        {
                            GameManager.Instance.RenderContext.GraphicDevice.ResolveBackBuffer(screenshot);

                            screenshot.Save(System.IO.Path.Combine(screenshotDirectory, counter + "." + imageFormat.ToString().ToLower()), imageFormat);
                        }

                        // Reached only after Save returns, so a failed save reuses the number.
                        counter++;
                    }

                    catch (Exception e)
                    {

                    }
                }
            }
            else
            {
                state = false;
            }

            // Stored on every frame, so releasing the key re-arms the next capture.
            _prevKeyState = state;

            base.Update(gameTime);
        }
    }
}
