using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Utilities;
using Elder.Core.Collections;

namespace Elder.Core.Graphic {
    /// <summary>
    /// Class containing a collection of SASEffects
    /// </summary>
    public class SASEffectCollection : Collection<SASEffect> {

        /// <summary>
        /// Default constructor
        /// </summary>
        public SASEffectCollection() {            
        }
    } // End of class
} // End of namespace
