using System;
using Microsoft.Xna.Framework;

namespace Elder.Core.Interface
{
	public abstract partial class AnimationBase : IDisposable
	{
		#region Defintion
		private bool isActive, hideWidget;
		private int loopCount;
		#endregion

		#region Delegates
		#region UpdateCallback
		/// <summary>
		/// Add a method to be triggered every tick of the animation.
		/// </summary>
		/// <param name="position">The position of the animation ranging from 0 to 1.</param>
		public delegate void UpdateCallback(float position, WidgetBase widget);
		#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// By default active animation.
		/// </summary>
		public AnimationBase()
		{
			// Set before Create() runs, so Create sees hide-when-done as true.
			hideWidget = true;
			Create();
		}

		/// <summary>
		/// Create a animation.
		/// </summary>
		/// <param name="active">True for active animation.</param>
		public AnimationBase(bool active)
		{
			hideWidget = true;
			Create();
			// Assigned after Create() so it overrides whatever Create set; in FadeAnimation this
			// assignment also resets the fade state.
			IsActive = active;
		}

		/// <param name="active">True for active animation.</param>
		/// <param name="loopCount">Use a negative number to create a looping animation.</param>
		public AnimationBase(bool active, int loopCount)
		{
			hideWidget = true;
			Create();
			IsActive = active;
			// Negative loops forever, zero runs once and hides, positive repeats.
			LoopCount = loopCount;
		}

		/// <summary>
		/// Starts the animation active, running once, at its first loop.
		/// </summary>
		private void Create()
		{
			IsActive = true;
			loopCount = 0;
			currentLoop = 0;
		}
		#endregion

		#region Functions
		/// <summary>
		/// If false, simply thaw the sprite.
		/// </summary>
		public bool HideWidget
		{
			get { return hideWidget; }
			set { hideWidget = value; }
		}
		#endregion

		/// <summary>
		/// Used to count the amount of times the animation ran through.
		/// </summary>
		public int CurrentLoop
		{
			get { return currentLoop; }
		}
		protected int currentLoop;

		/// <summary>
		/// Is the animation active/running.
		/// </summary>
		public virtual bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		/// <summary>
		/// Is the animation looping?
		/// </summary>
		public bool IsLooping
		{
			// Any negative LoopCount means endless repeats; zero and positive values end.
			get { return (loopCount < 0); }
		}

		/// <summary>
		/// Use a negative number to make it loop.
		/// </summary>
		public int LoopCount
		{
			get { return loopCount; }
			set { loopCount = value; }
		}

		#region Disposing
		[NonSerialized]
		private bool isDisposed = false;

		public bool IsDisposed
		{
			get { return isDisposed; }
		}

		public void Dispose()
		{
			// The result of Disposing() is stored, so an override returning false lets a later
			// Dispose call run it again.
			if (!isDisposed)
				isDisposed = Disposing();

			GC.SuppressFinalize(this);
		}

		protected virtual bool Disposing()
		{
			return true;
		}
		#endregion

		#region Update
		public abstract void Update(GameTime gameTime, WidgetBase widget);
		#endregion
	}
}
