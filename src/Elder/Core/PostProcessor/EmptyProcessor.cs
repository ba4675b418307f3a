/*
 * Post-processor that loads the "Effects/PostProcessors/None" effect and has no parameters of its
 * own. Any load failure is rethrown as a ContentException that keeps the original as its inner
 * exception.
 */
namespace Elder.Core.PostProcessor
{
    using Elder.Core.Exceptions;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    public class EmptyProcessor : ProcessorBase
    {
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            try
            {
                this.effect = contentManager.Load<Effect>("Effects/PostProcessors/None");
            }
            catch (Exception e)
            {
                throw new ContentException(ErrorCodes.Content_FailedCreateEffect("Failed to create an effect"), e);
            }
        }

        /// <summary>
        /// There is nothing to restore, because this processor keeps no effect parameter handles.
        /// </summary>
        public override void ResetToDefault()
        {
        }
    }
}
