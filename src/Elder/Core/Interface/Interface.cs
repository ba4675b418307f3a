/*
 * Draws a container of widgets as the root of the interface, wrapping each draw in a single
 * SpriteBatch pass. LoadContent must run before any Draw, since it creates the SpriteBatch, and
 * UnloadContent and Disposing release it. When UsePostProcessor is set, the assigned post
 * processor manager brackets every draw with Begin and End. That manager is also updated ahead of
 * the widgets each frame. PostProcessors must be assigned before LoadContent, UnloadContent, or
 * any use of that flag.
 */
#region Using Statements
using System.Windows.Forms;

using Elder.Core.Network;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
#endregion

namespace Elder.Core.Interface
{
	/// <summary>
	/// Manage and Draw the Graphic User Interface
	/// </summary>
	public class Interface : Container
	{
		private SpriteBatch spriteBatch;
		private Elder.Core.PostProcessor.PostProcessorManager postProcessors;
		private bool usePostProcessor;

		public Interface(string name, string[] arguments)
			: base(name, arguments)
		{
		}

		/// <summary>
		/// The PostProcessorManager
		/// </summary>
		public Elder.Core.PostProcessor.PostProcessorManager PostProcessors
		{
			get { return postProcessors; }
			set { postProcessors = value; }
		}

		/// <summary>
		/// If true draw post effects
		/// </summary>
		public bool UsePostProcessor
		{
			get { return usePostProcessor; }
			set { usePostProcessor = value; }
		}

		/// <summary>
		/// Draw Widgets
		/// </summary>
		public void Draw()
		{
			// A hidden interface also skips the post processors, so no Begin is left without its
			// matching End.
			if (!IsVisible) return;

			// Begin the post processors
			if (UsePostProcessor)
			{
				postProcessors.Begin();
			}

			// Applies the render context's ScreenScale matrix to every widget drawn in this pass,
			// and deferred sorting keeps submission order.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None,
			   GameManager.Instance.RenderContext.ScreenScale);

			base.Draw(spriteBatch, Vector2.One, Vector2.Zero, 0);

			//
			// End
			//
			spriteBatch.End();

			// Runs after End, so the shared render context records the SpriteBatch render state as
			// off before the post processors finish.
			GameManager.Instance.RenderContext.SetRenderState(Graphic.RenderStates.SpriteBatch, false);

			if (UsePostProcessor)
			{
				postProcessors.End();
			}
		}

		public void Draw(float scale, Vector2 offset, byte alpha)
		{
			if (!IsVisible) return;

			if (UsePostProcessor) postProcessors.Begin();

			spriteBatch.Begin(
				SpriteBlendMode.AlphaBlend,
				SpriteSortMode.Deferred,
				SaveStateMode.None,
				GameManager.Instance.RenderContext.ScreenScale);

			// Alpha is inverted before reaching the widgets: 0 becomes 255 and 200 becomes 55. The
			// parameterless overload passes 0 as is.
			base.Draw(spriteBatch,
				Vector2.One * scale,
				offset,
				(byte)(0xFF - alpha));

			spriteBatch.End();

			GameManager.Instance.RenderContext.SetRenderState(Graphic.RenderStates.SpriteBatch, false);

			if (UsePostProcessor) postProcessors.End();
		}

		public void Draw(float scale, Vector2 offset, byte alpha, SpriteBlendMode blendMode)
		{
			if (!IsVisible) return;

			if (UsePostProcessor)
			{
				postProcessors.Begin();
			}

			spriteBatch.Begin(blendMode,
			SpriteSortMode.Deferred,
			SaveStateMode.None,
			GameManager.Instance.RenderContext.ScreenScale);

			base.Draw(spriteBatch,
				Vector2.One * scale,
				offset,
				(byte)(0xFF - alpha));

			//
			// End
			//
			spriteBatch.End();

			GameManager.Instance.RenderContext.SetRenderState(Graphic.RenderStates.SpriteBatch, false);

			if (UsePostProcessor)
			{
				postProcessors.End();
			}
		}

		public void Draw(float scale, Vector2 offset, byte alpha, SpriteBlendMode blendMode,
			SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
		{
			if (!IsVisible) return;

			if (UsePostProcessor) postProcessors.Begin();

			// Here the caller picks sort mode, state mode and matrix, so ScreenScale applies only
			// if passed in.
			spriteBatch.Begin(blendMode, sortMode, stateMode, transformMatrix);

			base.Draw(spriteBatch,
				Vector2.One * scale,
				offset,
				(byte)(0xFF - alpha));

			spriteBatch.End();

			GameManager.Instance.RenderContext.SetRenderState(Graphic.RenderStates.SpriteBatch, false);

			if (UsePostProcessor) postProcessors.End();
		}

		public override void LoadContent(ContentManager contentManager)
		{
			// The batch is built from the render context's graphics device, which must already
			// exist.
			spriteBatch = new SpriteBatch(GameManager.Instance.RenderContext.GraphicDevice);

			postProcessors.LoadContent();

			base.LoadContent(contentManager);
		}

		public override void UnloadContent()
		{
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
			}

			// Clearing the field makes a repeated unload skip disposal until LoadContent creates a
			// new batch.
			spriteBatch = null;

			// The manager object is kept, unlike in Disposing, so a later LoadContent can load it
			// again.
			postProcessors.UnloadContent();

			base.UnloadContent();
		}

		protected override bool Disposing()
		{
			if (spriteBatch != null)
			{
				spriteBatch.Dispose();
			}

			spriteBatch = null;

			if (postProcessors != null)
			{
				postProcessors.Dispose();
			}

			postProcessors = null;

			return base.Disposing();
		}

		public override void Update(GameTime gameTime)
		{
			// Post processors update before the widgets, and only while enabled.
			if (UsePostProcessor)
			{
				postProcessors.Update(gameTime);
			}

			base.Update(gameTime);
		}
	}
}
