/*
 * Animates an image by moving its Clip through a grid of equal-sized frame rectangles as game time
 * passes. Initialize must run before Update or a Frame set, because both read the rectangle array
 * it builds. LoadContent takes the animate, interval and loop settings from key/value arguments
 * before the base class loads. Update turns the elapsed time into frame steps and copies the
 * current rectangle into Clip.
 */
using System;
using Elder.Core.Helper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Elder.Core.Interface
{
    public class AnimatedImage : Image
    {
        #region Private Members

        private Rectangle[] rectangles;
        private int frame;
        private float interval;
        private double time;
        private bool animate;
        private bool loop;

        #endregion


        public AnimatedImage(string name, string[] arguments)
            : base(name, arguments)
        {
        }


        #region Properties

        public int Frame
        {
            get { return frame; }
            // Values past the last frame are clamped to the last index. Negative values are stored
            // as given.
            set { frame = value >= rectangles.Length ? rectangles.Length - 1 : value; }
        }


        public float Interval
        {
            get { return interval; }
            set { interval = value; }
        }


        public bool Animate
        {
            get { return animate; }
            set { animate = value; }
        }


        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        #endregion


        #region File Handling

        public void Initialize(
            int count, int width, int height,
            int startX, int startY, int advanceX, int advanceY, int maxX)
        {
            rectangles = new Rectangle[count];

            // Frames fill each row from left to right. With startX 0, advanceX 32 and maxX 96,
            // frames sit at x 0, 32 and 64, then wrap to x 0 on the row at startY + advanceY.
            for (int y = startY, x = startX, i = 0; i < count; i++)
            {
                rectangles[i].X = x;
                rectangles[i].Y = y;
                rectangles[i].Width = width;
                rectangles[i].Height = height;

                x += advanceX;

                if (x >= maxX)
                {
                    x = startX;
                    y += advanceY;
                }
            }
        }

        #endregion


        #region Public Methods

        public override int TypeId
        {
            // The ID is the hash of the runtime type's name, so a subclass gets a different ID.
            get { return GetType().Name.GetHashCode(); }
        }

        public override string TypeName
        {
            get { return GetType().Name; }
        }


        public override void LoadContent(ContentManager contentManager)
        {
            if (arguments != null)
                for (int i = 0; i < arguments.Length; i++)
                {
                    string key, value;

                    if (StringUtils.GetKeyValue(arguments[i], out key, out value))
                    {
                        if (key == @"animate")
                            Animate = StringUtils.ToBool(value);
                        else if (key == @"interval")
                            Interval = StringUtils.ToFloat(value);
                        else if (key == @"loop")
                            Loop = StringUtils.ToBool(value);
                    }
                }

            base.LoadContent(contentManager);
        }


        public override void Update(GameTime gameTime)
        {
            if (Animate)
            {
                if (Interval > 0f)
                {
                    double deltaTime = gameTime.ElapsedGameTime.TotalSeconds;

                    // A negative total is reset to zero, and this tick's delta is not added.
                    if (time < 0.0)
                        time = 0.0;
                    else
                        time += deltaTime;

                    // One tick can advance several frames. With Interval 0.1 and 0.35 s stored, it
                    // steps three frames and keeps 0.05 s. Because the test is strict, exactly one
                    // interval waits for the next tick.
                    while (time > Interval)
                    {
                        frame++;

                        if (frame >= rectangles.Length)
                            frame = Loop ? 0 : rectangles.Length - 1;

                        time -= Interval;
                    }
                }
            }

            // Skips a negative Frame, which leaves the previous Clip in place.
            if (frame >= 0 && frame < rectangles.Length)
                Clip = rectangles[frame];

            base.Update(gameTime);
        }

        #endregion


        #region IDisposable Implementation

        protected override bool Disposing()
        {
            // After this, Update and Frame need Initialize to run again.
            rectangles = null;

            return base.Disposing();
        }

        #endregion
    }
}
