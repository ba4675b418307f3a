namespace Elder.Core.Collections
{
    /// <summary>
    /// A list of strings.
    /// </summary>
    public class StringCollection : Collection<string>
    {
    }
}
