/*
 * Defines a shape that reports its ShapeType, tests whether a point lies inside it, and writes a
 * random point through an out parameter, plus the spaces Local, Parent and World.
 */
using Microsoft.Xna.Framework;

namespace Elder.Core.Geometry
{
    public interface IShape
    {
        ShapeType Type { get; }

        /// <summary>
        /// The point is passed by ref, so the Vector3 struct is not copied for each test.
        /// </summary>
        bool Contains(ref Vector3 vector);

        void GetRandomPoint(out Vector3 result);
    }

    public enum ShapeType : int
    {
        Box = 0,
        Cone = 1,
        Cylinder = 2,
        Disk = 3,
        HollowCone = 4,
        Line = 5,
        Plane = 6,
        Point = 7,
        Rectangle = 8,
        Ring = 9,
        Sphere = 10,
        SphericalShell = 11,
        Triangle = 12,
        Tube = 13,
    }

    public enum Space : int
    {
        Local = 0,
        Parent = 1,
        World = 2,
    }
}
