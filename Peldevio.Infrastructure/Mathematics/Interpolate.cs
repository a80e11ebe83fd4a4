/*
 * Blends between values by a position x, where 0 gives the start value and 1 gives the end. None
 * of the methods clamps x, so values outside 0 to 1 extrapolate past the ends.
 */
namespace Peldevio.Infrastructure.Mathematics
{
    using System;

    /// <summary>
    /// Provides common interpolations functions.
    /// </summary>
    public static class Interpolate
    {
        /// <summary>
        /// Performs linear interpolation.
        /// </summary>
        /// <param name="a">The target start point.</param>
        /// <param name="b">The target end point.</param>
        /// <param name="x">The current position.</param>
        /// <returns>A <see cref="double"/>.</returns>
        public static double Linear(double a, double b, double x)
        {
            // x = 0 gives a and x = 1 gives b. For example, a = 10, b = 20 and x = 0.25 give 7.5 +
            // 5 = 12.5.
            return (a * (1 - x)) + (b * x);
        }

        /// <summary>
        /// Performs cosine interpolation.
        /// </summary>
        /// <param name="a">The target start point.</param>
        /// <param name="b">The target end point.</param>
        /// <param name="x">The current position.</param>
        /// <returns>A <see cref="double"/>.</returns>
        public static double Cos(double a, double b, double x)
        {
            var angle = x * Math.PI;
            // weight rises from 0 to 1 along half a cosine wave and is flat at both ends. x = 0.25
            // gives (1 - 0.7071) / 2 ≈ 0.146, and x = 0.5 gives exactly 0.5.
            var weight = (1 - Math.Cos(angle)) * 0.5;

            // With a = 0 and b = 10, x = 0.25 gives about 1.46 where Linear gives 2.5, so the
            // change starts and finishes more gently.
            return (a * (1 - weight)) + (b * weight);
        }

        /// <summary>
        /// Performs cubic interpolation.
        /// </summary>
        /// <param name="v0">The first value.</param>
        /// <param name="v1">The second value.</param>
        /// <param name="v2">The third value.</param>
        /// <param name="v3">The fourth value.</param>
        /// <param name="x">The current position.</param>
        /// <returns>A <see cref="double"/>.</returns>
        public static double Cubic(double v0, double v1, double v2, double v3, double x)
        {
            // The curve runs from v1 at x = 0 to v2 at x = 1, with v0 and v3 shaping it in
            // between. At x = 1, a + b + c + d reduces to v2.
            var a = (v3 - v2) - (v0 - v1);
            var b = (v0 - v1) - a;
            var c = v2 - v0;
            var d = v1;

            // For example, v0 to v3 = 0, 1, 2, 3 give a = 2, b = -3, c = 2 and d = 1, so x = 0.5
            // gives 0.25 - 0.75 + 1 + 1 = 1.5.
            return (a * Math.Pow(x, 3)) + (b * Math.Pow(x, 2)) + (c * x) + d;
        }
    }
}
