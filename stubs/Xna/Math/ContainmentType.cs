// Part of the XNA 3.1 stand-in (stubs/Xna): ContainmentType and PlaneIntersectionType.
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType { Disjoint, Contains, Intersects }

    public enum PlaneIntersectionType { Front, Back, Intersecting }
}
