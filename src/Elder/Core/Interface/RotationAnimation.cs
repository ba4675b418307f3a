using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
	public class RotationAnimation : AnimationBase
	{
		#region Definition
		private float tickRotationPerSec;
		#endregion

		#region Properties
		/// <summary>
		/// Degree's rotation per seconds.
		/// Set this to a negative number to turn counter clockwise.
		/// </summary>
		public float DegreePerSeconds
		{
			get { return MathHelper.ToDegrees(tickRotationPerSec); }
			// Stored in radians, so 90 degrees per second over a 0.5 s frame adds about 0.785
			// (pi/4).
			set { tickRotationPerSec = MathHelper.ToRadians(value); }
		}
		#endregion

		#region Update
		public override void Update(GameTime gameTime, WidgetBase widget)
		{
			// Scaled by frame time so the speed does not depend on frame rate; the angle keeps
			// growing and is never wrapped.
			widget.Rotation += (this.tickRotationPerSec * (float)gameTime.ElapsedGameTime.TotalSeconds);
		}
		#endregion
	}
}
