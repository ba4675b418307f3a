using Elder.Core.Collections;
using Microsoft.Xna.Framework;

namespace Elder.Core.Geometry
{
    /// <summary>
    /// Defines a collection of <see cref="Transform"/> objects.
    /// </summary>
    public class TransformCollection : Collection<Transform>
    {
    }
}
