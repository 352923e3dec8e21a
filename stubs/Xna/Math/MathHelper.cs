// Stand-in for XNA 3.1 (MathHelper): written from the game's calls; float helpers and constants (3.1 has float overloads only).
using System;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);

        public static float Clamp(float value, float min, float max)
        {
            value = value > max ? max : value;
            return value < min ? min : value;
        }

        public static float Max(float value1, float value2)
        {
            return Math.Max(value1, value2);
        }

        public static float Min(float value1, float value2)
        {
            return Math.Min(value1, value2);
        }

        public static float Lerp(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static float ToRadians(float degrees)
        {
            return (float)(degrees * (Math.PI / 180.0));
        }

        /// <summary>Wraps an angle into (-Pi, Pi].</summary>
        public static float WrapAngle(float angle)
        {
            double wrapped = Math.IEEERemainder(angle, Math.PI * 2.0);
            if (wrapped <= -Math.PI)
                wrapped += Math.PI * 2.0;
            else if (wrapped > Math.PI)
                wrapped -= Math.PI * 2.0;
            return (float)wrapped;
        }
    }
}
