// Part of the XNA 3.1 stand-in (stubs/Xna): MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver4 = (float)(Math.PI / 4.0);
        public const float TwoPi = (float)(Math.PI * 2.0);

        public static float ToRadians(float degrees) => degrees * (Pi / 180f);
        public static float ToDegrees(float radians) => radians * (180f / Pi);
        public static float Clamp(float value, float min, float max) => value > max ? max : (value < min ? min : value);
        public static float Min(float value1, float value2) => Math.Min(value1, value2);
    }
}
