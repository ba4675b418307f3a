using System.Collections.Generic;

namespace Elder.Core.SceneGraph
{
    /// <summary>
    /// The child nodes of a <see cref="SceneNode"/>, in the order they were added.
    /// </summary>
    public class NodeCollection : List<SceneNode>
    {
    }
}
