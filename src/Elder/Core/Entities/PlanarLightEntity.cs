/*
 * A planar light that holds a normalized direction and a falloff value but does no shadow or
 * content work: ApplyShadow and RenderShadow throw with one error string, LoadContent and
 * UnloadContent with another. Type always reports LightType.Planar.
 */
using System;
using Elder.Core.Graphic;
using Elder.Core.SceneGraph;
using Elder.Core.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Elder.Core.Entities
{
    public class PlanarLightEntity : LightEntity
    {
        #region Data

        /// <summary>
        /// Unit length once assigned through Direction; the zero vector until then.
        /// </summary>
        private Vector3 dir;
        private float falloff;

        #endregion

        #region Properties

        public override Vector3 Direction
        {
            get { return dir; }
            // The setter normalizes before storing, so (0, 3, 4) is kept as (0, 0.6, 0.8).
            set { Vector3.Normalize(ref value, out dir); }
        }

        public override float FallOff
        {
            get { return falloff; }
            // Stored as given, with no range check.
            set { falloff = value; }
        }

        public override LightType Type
        {
            get { return LightType.Planar; }
        }

        #endregion

        #region Methods

        #region ApplyShadow

        public override void ApplyShadow(Scene scene)
        {
            // Throws for any scene, null included, before the argument is read.
            throw new Exception(Strings.ERROR_PLANAR_SHADOW);
        }

        #endregion

        #region LoadContent

        public override void LoadContent(ContentManager contentManager,
            ResourceContentManager resourceManager, RenderQueue queue)
        {
            throw new Exception(Strings.ERROR_PLANAR_LIT);
        }

        #endregion

        #region UnloadContent

        public override void UnloadContent(RenderQueue queue)
        {
            throw new Exception(Strings.ERROR_PLANAR_LIT);
        }

        #endregion

        #region RenderShadow

        public override void RenderShadow(Scene scene)
        {
            throw new Exception(Strings.ERROR_PLANAR_SHADOW);
        }

        #endregion

        #endregion
    }
}
