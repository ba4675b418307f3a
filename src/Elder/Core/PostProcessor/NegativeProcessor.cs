/*
 * Loads the negative post-processing effect through the given resource content manager and turns
 * any load failure into a content exception.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Elder.Core.PostProcessor
{
    public class NegativeProcessor : ProcessorBase
    {
        public override void LoadContent(int width, int height, ResourceContentManager contentManager)
        {
            try
            {
                effect = contentManager.Load<Effect>("Effects/Negative");
            }
            catch (Exception ex)
            {
                // The caught exception becomes the inner exception, with an error code that names
                // this processor type.
                throw new Exceptions.ContentException(ErrorCodes.Content_FailedCreateEffect("Elder.Core.PostProcessor.NegativeProcessor"), ex);
            }
        }
        /// <summary>
        /// Has an empty body, so calling it leaves this processor unchanged.
        /// </summary>
        public override void ResetToDefault()
        {
        }
    }
}
