using System;

namespace Elder.Core
{
	using Microsoft.Xna.Framework;

	/// <summary>
	/// A component which regulates the calls to it's Update method. You should override 
	/// the Tick method rather than the initial Update method called by the engine.
	/// </summary>
	public abstract class RegulatorBase
	{
		/// <summary>
		/// Milliseconds since the last Tick, kept only in periodic mode and cleared after each
		/// Tick.
		/// </summary>
		private double accumilatedElapsedTime;

		private double updatePeriodMilliseconds;

		/// <summary>
		/// Creates a new instance of the Regulator class.
		/// </summary>
		/// <param name="updatePeriod">A TimeSpan representing the number of seconds between each Update call.</param>
		public RegulatorBase(TimeSpan updatePeriod)
		{
			// Zero means tick every update; a negative period falls back to one second, so the
			// field is never negative after construction.
			if (updatePeriod == TimeSpan.Zero)
				this.updatePeriodMilliseconds = 0.0;
			else if (updatePeriod.TotalMilliseconds > 0)
				this.updatePeriodMilliseconds = updatePeriod.TotalMilliseconds;
			else
				this.updatePeriodMilliseconds = TimeSpan.FromSeconds(1.0).TotalMilliseconds;

			this.accumilatedElapsedTime = 0.0;
		}

		/// <summary>
		/// A TimeSpan representing the number of seconds between each Update call.
		/// </summary>
		public virtual TimeSpan UpdatePeriod {
			get { return TimeSpan.FromMilliseconds (this.updatePeriodMilliseconds); }
			// The setter skips the constructor's checks, so a negative value here is stored as is.
			set { this.updatePeriodMilliseconds = value.TotalMilliseconds; }
		}

		/// <summary>
		/// Should be called in the update method of the calling entity. Override the
		/// Tick method to implement the entities update functionality.
		/// </summary>
		public void Update (GameTime time)
		{
			// if the update period is zero then the tick is invoked on every update
			if (this.updatePeriodMilliseconds == 0.0)
			{
				// Per-frame mode passes the frame's own elapsed time and leaves the accumulator
				// untouched.
				this.Tick (time, (float)time.ElapsedGameTime.TotalMilliseconds);
				return;
			}

			// Frames shorter than the period add up, e.g. 16.7 ms frames with a 50 ms period tick
			// on the third frame with a delta of about 50.1.
			this.accumilatedElapsedTime += time.ElapsedGameTime.TotalMilliseconds;

			if (this.accumilatedElapsedTime >= this.updatePeriodMilliseconds)
			{
				// The delta is the whole accumulated time, which can exceed the period after a
				// long frame.
				this.Tick (time, (float)this.accumilatedElapsedTime);
			}
			else
			{
				return;
			}

			// The remainder above the period is dropped, not carried into the next interval.
			this.accumilatedElapsedTime = 0;
		}

		/// <summary>
		/// An abstract method which is called each time by the framework update
		/// loop. The update is only invoked when the amount of time passed is >=
		/// then the regulator update period.
		/// </summary>
		/// <param name="time">The game time for this tick.</param>
		/// <param name="delta">The action time delta, since last update</param>
		protected abstract void Tick (GameTime time, float delta);
	}
}
