namespace Elder.Core.Thread
{
    /// <summary>
    /// Work run by a <see cref="Elder.Core.Thread.Thread"/>.
    /// </summary>
    public delegate void ExecuteCallback();
}
