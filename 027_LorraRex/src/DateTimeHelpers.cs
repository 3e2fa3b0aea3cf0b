/*
 * Extension methods that align a DateTime to a multiple of an interval, counted in ticks from
 * DateTime.MinValue, and keep the original Kind.
 */
using System;

namespace LorraRex
{
    public static class DateTimeHelpers
    {
        public static DateTime RoundUp(this DateTime dt, TimeSpan d)
        {
            var modTicks = dt.Ticks % d.Ticks;
            // Already aligned values are left unchanged. For example, 7 ticks with a 5-tick
            // interval gets 3 added and becomes 10.
            var delta = modTicks != 0 ? d.Ticks - modTicks : 0;
            return new DateTime(dt.Ticks + delta, dt.Kind);
        }

        public static DateTime RoundDown(this DateTime dt, TimeSpan d)
        {
            var delta = dt.Ticks % d.Ticks;
            return new DateTime(dt.Ticks - delta, dt.Kind);
        }

        public static DateTime RoundToNearest(this DateTime dt, TimeSpan d)
        {
            var delta = dt.Ticks % d.Ticks;
            // A remainder of exactly half the interval rounds down.
            bool roundUp = delta > d.Ticks / 2;
            var offset = roundUp ? d.Ticks : 0;

            return new DateTime(dt.Ticks + offset - delta, dt.Kind);
        }
    }
}
