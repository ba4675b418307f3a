/*
 * Plays a timed sequence of rumble frames, each holding a low and a high motor intensity for a set
 * duration. A caller calls Start, then calls Update once per game tick. Update adds the elapsed
 * milliseconds to a counter and moves to the next frame once the current frame's duration, scaled
 * by Speed, is exceeded. It returns the two intensities, scaled by Strength, as X and Y. After the
 * last frame it returns zero and clears IsActive; CreateExplosion builds a nine-frame preset.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Elder.Core.Input
{
    public class RumbleAnimation
    {
        /// <summary>
        /// One step of the animation: Update returns LowFrequency as X and HighFrequency as Y, each
        /// multiplied by Strength.
        /// </summary>
        public struct Frame
        {
            public TimeSpan Duration;
            public float LowFrequency;
            public float HighFrequency;

            public Frame(TimeSpan duration, float low, float high)
            {
                Duration = duration;
                LowFrequency = low;
                HighFrequency = high;
            }
            
            public static Frame Create(TimeSpan duration, float low, float high)
            {
                Frame f = new Frame();
                f.Duration = duration;
                f.LowFrequency = low;
                f.HighFrequency = high;
                return f;
            }
        }
        
        private List<Frame> frames;
        private int currentFrame;
        private string name;
        /// <summary>
        /// Milliseconds spent in the current frame; it is set to zero on each frame change, so any
        /// time past the boundary is dropped.
        /// </summary>
        private double animationTime;
        private bool isActive;
        private float strength;
        /// <summary>
        /// Multiplies each frame's duration, so values above 1 slow playback; at 2, a 300 ms frame
        /// lasts over 600 ms.
        /// </summary>
        private float speed;
        
        public string Name
        {
            get { return name; }
        }
        
        public bool IsActive
        {
            get { return isActive; }
        }
        
        public float Strength
        {
            get { return strength; }
            set { strength = value; }
        }
        
        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        
        public RumbleAnimation(string name, List<Frame> frames)
        {
            this.name = name;
            // The caller's list is kept by reference, so later changes to it alter playback.
            this.frames = frames;
            this.strength = 1.0f;
            this.speed = 1.0f;
        }
        
        public RumbleAnimation(string name, Frame[] frames)
        {
            this.name = name;
            this.frames = new List<Frame>();
            
            for (int i = 0; i < frames.Length; i++)
            {
                this.frames.Add(frames[i]);
            }
            
            this.strength = 1.0f;
            this.speed = 1.0f;
        }
        
        public Vector2 Update(GameTime gameTime)
        {
            animationTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            
            // At about 16.7 ms per tick and Speed 1, a 300 ms frame advances on the 18th tick,
            // when the counter first exceeds 300; that tick already returns the next frame's
            // values.
            if (animationTime > frames[currentFrame].Duration.TotalMilliseconds * speed)
            {
                currentFrame++;
                animationTime = 0;
                
                // Past the last frame, playback rewinds to frame 0 and returns zero. An empty
                // frame list throws at the lookup above instead.
                if (currentFrame >= frames.Count)
                {
                    currentFrame = 0;
                    isActive = false;
                    return Vector2.Zero;
                }
            }
            
            Vector2 result = Vector2.Zero;
            result.X = frames[currentFrame].LowFrequency * strength;
            result.Y = frames[currentFrame].HighFrequency * strength;

            return result;
        }
        
        public void Start()
        {
            isActive = true;
            currentFrame = 0;
            animationTime = 0;
        }
        
        public void Stop()
        {
            isActive = false;
            currentFrame = 0;
            animationTime = 0;
        }
        
        /// <summary>
        /// Leaves the same state as Stop.
        /// </summary>
        public void Reset()
        {
            currentFrame = 0;
            animationTime = 0;
            isActive = false;
        }
        
        public static RumbleAnimation CreateExplosion()
        {
            List<Frame> frames = new List<Frame>();
            
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.2f, 0.0f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.3f, 0.2f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.4f, 0.4f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.5f, 0.6f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.1f, 0.7f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 1.0f, 1.0f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.5f, 0.5f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.2f, 0.2f));
            frames.Add(new Frame(TimeSpan.FromMilliseconds(300), 0.1f, 0.1f));
            
            // At Speed 1 this lasts nine times 300 ms, 2.7 s, plus up to one tick per frame.
            return new RumbleAnimation("Explosion Shake", frames);
        }
    }
}
