namespace Elder.Core.Collections
{
    /// <summary>
    /// A list of integers.
    /// </summary>
    public class IntCollection : Collection<int>
    {
    }
}
