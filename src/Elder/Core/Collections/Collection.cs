namespace Elder.Core.Collections
{
    /// <summary>
    /// Base of the engine's typed collections.
    /// </summary>
    public class Collection<T> : System.Collections.ObjectModel.Collection<T>
    {
    }
}
