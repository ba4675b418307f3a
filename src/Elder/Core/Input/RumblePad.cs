using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Elder.Core.Input
{
    /// <summary>
    /// Plays a rumble animation on one player's game pad.
    /// </summary>
    public class RumblePad
    {
        private PlayerIndex playerIndex;
        private RumbleAnimation animation;

        public RumblePad(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public void Play(RumbleAnimation animation)
        {
            this.animation = animation;
            animation.Start();
        }

        public void Stop()
        {
            if (animation != null)
                animation.Stop();
        }

        /// <summary>
        /// Sends the animation's motor strengths to the pad, and stops the motors when it ends.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (animation == null)
                return;

            if (animation.IsActive)
            {
                Vector2 value = animation.Update(gameTime);
                GamePad.SetVibration(playerIndex, value.X, value.Y);
            }
            else
            {
                GamePad.SetVibration(playerIndex, 0f, 0f);
                animation = null;
            }
        }
    }
}
