namespace Elder.Core.Utilities
{
    /// <summary>
    /// An effect whose parameters are bound by their SAS semantics; held by
    /// <see cref="Elder.Core.Graphic.SASEffectCollection"/>.
    /// </summary>
    public class SASEffect
    {
    }
}
