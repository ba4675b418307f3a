using System;
using Microsoft.Xna.Framework;

namespace Geometry
{
    internal partial class IntervalTimer
    {
        private TimeSpan _StepSize;
        private double _Next;

        public IntervalTimer(TimeSpan stepSize)
        {
            // Defaults to one second; a negative step size leaves this default in place.
            this._StepSize = TimeSpan.FromSeconds(1);

            Initialize(this);

            this._Next = 0;

            // A zero step size makes Tick report every call as due.
            if (stepSize == TimeSpan.Zero)
            {
                this._StepSize = TimeSpan.Zero;
            }
            else if (stepSize.TotalMilliseconds > 0)
            {
                this._StepSize = stepSize;
            }
        }

        /// <summary>
        /// A hook; it does nothing.
        /// </summary>
        static partial void Initialize(IntervalTimer timer);

        public TimeSpan Interval
        {
            get { return this._StepSize; }
            set { this._StepSize = value; }
        }

        /// <summary>
        /// Checks whether the given time has reached the next step and, if so,
        /// schedules the following step one step size later.
        /// </summary>
        /// <param name="elapsed">Current time in milliseconds</param>
        /// <returns>true when a step is due or no step size is set.</returns>
        public bool Tick(double elapsed)
        {
            if (this._StepSize == TimeSpan.Zero)
            {
                return true;
            }

            if (elapsed >= this._Next)
            {
                // The next step is measured from the time of this call, not the missed step, so
                // late calls shift the schedule instead of catching up; e.g. step 100, call at 250
                // gives next 350.
                this._Next = elapsed + this._StepSize.TotalMilliseconds;
                return true;
            }

            return false;
        }
    }
}
