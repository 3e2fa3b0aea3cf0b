/*
 * Extension methods treat two doubles or floats as equal when they are identical or differ by
 * strictly less than an epsilon, which defaults to a class constant.
 */
using System;

namespace QUAVIREX.Shared.Controls
{
    public static class Precision
    {
        public const float FLOAT_EPSILON = 0.00000005960464477539063F;
        public const Double DOUBLE_EPSILON = 1.1102230246251565E-16;

        public static bool AlmostEquals(this Double a, Double b, Double epsilon = DOUBLE_EPSILON)
        {
            // Equal infinities pass here, because their difference is NaN and NaN never compares
            // below epsilon.
            if (a == b) return true;
            return Math.Abs(a - b) < epsilon;
        }

        public static bool AlmostEquals(this float a, float b, float epsilon = FLOAT_EPSILON)
        {
            if (a == b) return true;
            return Math.Abs(a - b) < epsilon;
        }
    }
}
