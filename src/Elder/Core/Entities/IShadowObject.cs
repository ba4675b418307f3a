namespace Elder.Core.Entities
{
    /// <summary>
    /// Marks an entity whose geometry shadow casting lights draw.
    /// </summary>
    public interface IShadowObject
    {
    }
}
