/*
 * Runs rumble for the four game pads as an XNA GameComponent. The constructor creates one
 * RumblePad for each of PlayerIndex.One to Four, and the indexer returns them by index. Each
 * Update forwards the game time to every pad before the base update. Named RumbleAnimation objects
 * are kept in a dictionary that the add and remove methods manage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;

namespace Elder.Core.Input
{
    public partial class RumbleManager : GameComponent
    {
        /// <summary>
        /// Array slot i holds the pad for PlayerIndex value i, so slot 0 is One and slot 3 is Four.
        /// </summary>
        private RumblePad[] _devices;
        private Dictionary<String, RumbleAnimation> _animations;

        public RumbleManager(Game game)
            : base(game)
        {
            // The order here must match the PlayerIndex values, because the indexer and Update
            // reach pads by those numbers.
            _devices = new RumblePad[] { new RumblePad(PlayerIndex.One), new RumblePad(PlayerIndex.Two), new RumblePad(PlayerIndex.Three), new RumblePad(PlayerIndex.Four) };
            _animations = new Dictionary<String, RumbleAnimation>();
        }

        #region Properties

        /// <summary>
        /// An index outside 0 to 3 throws IndexOutOfRangeException from the array.
        /// </summary>
        public RumblePad this[int index]
        {
            get
            {
                return _devices[index];
            }
        }

        public int AnimationCount
        {
            get
            {
                return _animations.Count;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A null animation throws. A name that is already present is ignored, so the first
        /// animation stored under it stays. A null name throws from the dictionary lookup.
        /// </summary>
        public void AddAnimation(String name, RumbleAnimation animation)
        {
            if (animation == null)
            {
                throw new ArgumentNullException("animation");
            }
            else
            if (_animations.ContainsKey(name))
            {
                return;
            }

            _animations.Add(name, animation);
        }

        /// <summary>
        /// A null or empty name throws ArgumentNullException, and a name that is not present does
        /// nothing.
        /// </summary>
        public void RemoveAnimation(String name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            else
            if (!_animations.ContainsKey(name))
            {
                return;
            }

            _animations.Remove(name);
        }

        public void RemoveAnimations()
        {
            _animations.Clear();
        }

        #endregion Methods

        /// <summary>
        /// Updates the pads of PlayerIndex.One to PlayerIndex.Four, indices 0 to 3.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; i++)
                _devices[i].Update(gameTime);

            base.Update(gameTime);
        }
    }
}
