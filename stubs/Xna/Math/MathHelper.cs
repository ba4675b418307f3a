// Part of the XNA 3.1 stand-in (stubs/Xna): MathHelper.
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float E = (float)Math.E;
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float ToRadians(float degrees) => degrees * (Pi / 180f);
        public static float ToDegrees(float radians) => radians * (180f / Pi);
        public static float Clamp(float value, float min, float max) => value > max ? max : (value < min ? min : value);
        public static float Min(float value1, float value2) => Math.Min(value1, value2);
        public static float Max(float value1, float value2) => Math.Max(value1, value2);
        public static float Distance(float value1, float value2) => Math.Abs(value1 - value2);
        public static float Lerp(float value1, float value2, float amount) => value1 + (value2 - value1) * amount;
        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return Lerp(value1, value2, t * t * (3f - 2f * t));
        }
        public static float WrapAngle(float angle)
        {
            angle = (float)Math.IEEERemainder(angle, Math.PI * 2.0);
            if (angle <= -Pi) angle += TwoPi;
            else if (angle > Pi) angle -= TwoPi;
            return angle;
        }
    }
}
