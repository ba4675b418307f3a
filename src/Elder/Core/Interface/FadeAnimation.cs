using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
	public class FadeAnimation : AnimationBase
	{
		#region Definition
		private TimeSpan timeHold, timeIn, timeOut;
		private float fadePosition;
		private FadeState status;

		private enum FadeState
		{
			NotFading = 0,
			FadingIn = 1,
			Holding = 2,
			FadingOut = 3
		}
		#endregion

		#region Delegates
		#region AlphaFadeIn
		/// <summary>
		/// A basic fade in method.
		/// </summary>
		/// <param name="position">The position of the fade animation from 0 to 1.</param>
		public static void AlphaFadeIn(float position, WidgetBase widget)
		{
			widget.Color = new Color(widget.Color, (byte)(255 * position));
		}
		#endregion

		#region AlphaFadeHold
		/// <summary>
		/// A basic hold animation.
		/// </summary>
		/// <param name="position">The position of the fade animation from 0 to 1.</param>
		public static void AlphaFadeHold(float position, WidgetBase widget)
		{
			widget.Color = new Color(widget.Color, (byte)255);
		}
		#endregion

		#region AlphaFadeOut
		/// <summary>
		/// A basic fade out method.
		/// </summary>
		/// <param name="position">The position of the fade animation from 0 to 1.</param>
		public static void AlphaFadeOut(float position, WidgetBase widget)
		{
			// For example, position 0.5 gives 255 - 127 = 128.
			widget.Color = new Color(widget.Color, (byte)(255 - ((byte)(255 * position))));
		}
		#endregion
		#endregion

		#region Properties
		public TimeSpan TimeHold
		{
			get { return timeHold; }
			set { timeHold = value; }
		}

		public TimeSpan TimeIn
		{
			get { return timeIn; }
			set { timeIn = value; }
		}

		public TimeSpan TimeOut
		{
			get { return timeOut; }
			set { timeOut = value; }
		}

		public override bool IsActive
		{
			get
			{
				return base.IsActive;
			}
			set
			{
				base.IsActive = value;

				// Activating always restarts at FadingIn, and deactivating stops all phases;
				// fadePosition and currentLoop are left as they were.
				status = (value ? FadeState.FadingIn : FadeState.NotFading);
			}
		}
		#endregion

		#region Events
		#region OnFadeIn
		/// <summary>
		/// A event triggered when fading in occurs every game-loop tick.
		/// </summary>
		public event UpdateCallback OnFadeIn;
		#endregion

		#region OnHold
		/// <summary>
		/// A event triggered when the widget holds every game-loop tick.
		/// </summary>
		public event UpdateCallback OnHold;
		#endregion

		#region OnFadeOut
		/// <summary>
		/// A event triggered when fading out occurs every game-loop tick.
		/// </summary>
		public event UpdateCallback OnFadeOut;
		#endregion
		#endregion

		#region Functions
		#region Update
		public override void Update(GameTime gameTime, WidgetBase widget)
		{
			TimeSpan elapsed;

			switch (status)
			{
				case FadeState.FadingIn:
					// Visibility is forced on only while fading in.
					widget.IsVisible = true;

					// Callbacks get the position from before this tick's step, so the first call
					// sees 0 and none sees 1.
					if (OnFadeIn != null)
						OnFadeIn(fadePosition, widget);

					elapsed = gameTime.ElapsedGameTime;
					// The step is the fraction of the phase covered by this frame; 16 ms against a
					// 500 ms TimeIn adds 0.032, about 32 ticks. A zero duration finishes the phase
					// in one tick.
					fadePosition += ((timeIn == TimeSpan.Zero) ? 1 : (float)(elapsed.TotalMilliseconds / timeIn.TotalMilliseconds));

					if (fadePosition >= 1)
					{
						status = FadeState.Holding;
						// Any overshoot past 1 is dropped, so each phase starts again from 0.
						fadePosition = 0;
					}
					break;
				case FadeState.Holding:
					if (OnHold != null)
						OnHold(fadePosition, widget);

					elapsed = gameTime.ElapsedGameTime;
					fadePosition += ((timeHold == TimeSpan.Zero) ? 1 : (float)(elapsed.TotalMilliseconds / timeHold.TotalMilliseconds));

					if (fadePosition >= 1)
					{
						status = FadeState.FadingOut;
						fadePosition = 0;
					}
					break;
				case FadeState.FadingOut:
					if (OnFadeOut != null)
						OnFadeOut(fadePosition, widget);

					elapsed = gameTime.ElapsedGameTime;
					fadePosition += ((timeOut == TimeSpan.Zero) ? 1 : (float)(elapsed.TotalMilliseconds / timeOut.TotalMilliseconds));

					if (fadePosition >= 1)
					{
						if (LoopCount < 0) // Love to inhale and exhale.
						{
							status = FadeState.FadingIn;
						}
						else if (LoopCount == 0) // Holds and says goodbye.
						{
							// This is the only ending branch that may hide the widget.
							status = FadeState.NotFading;

							if (HideWidget)
								widget.IsVisible = false;
						}
						else if (CurrentLoop == LoopCount) // Check if this is the last loop.
						{
							status = FadeState.NotFading;
							currentLoop = 0;
						}
						else // We loop again.
						{
							status = FadeState.FadingIn;
							currentLoop++;
						}

						fadePosition = 0;
					}
					break;
			}
		}
		#endregion
		#endregion
	}
}
