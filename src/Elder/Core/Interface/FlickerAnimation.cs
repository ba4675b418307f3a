/*
 * Flickers a widget by stepping its alpha through a fixed table, one entry per Update call
 * regardless of elapsed time, ending at full opacity.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Interface
{
	public class FlickerAnimation : AnimationBase
	{
		#region Definition
		private TimeSpan elapsedTime = TimeSpan.FromSeconds(.5);
		private int currentIteration;

		private float[] alphaList = new float[]
		{
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			.2f, /* 1 */ .4f, /* 2 */
			1, /* Fade In */
		};
		#endregion

		#region Update
		public override void Update(GameTime gameTime, WidgetBase widget)
		{
			widget.IsVisible = true;

			widget.Color = new Color(widget.Color, alphaList[currentIteration]);

			// Advancing stops at the last index, so later calls keep reapplying alpha 1 and the
			// index never runs past the table.
			if (currentIteration >= alphaList.Length - 1)
				return;

			currentIteration++;
		}
		#endregion
	}
}
