/*
 * Names the render target size classes used by post-processing, from Full at 0 to Giant at 7.
 */
namespace Elder.Core.PostProcessor
{
    public enum RenderTargetSize : int
    {
        Full = 0,
        Half = 1,
        Quater = 2,
        Tiny = 3,
        Small = 4,
        Medium = 5,
        Huge = 6,
        Giant = 7,
    }
}
