using System;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Represents a time interval
    /// </summary>
    /// <remarks>
    /// Always starts before (or equal to) it ends
    /// </remarks>
    internal class TimeRange
    {
        /// <summary>
        /// Constructs a new TimeRange
        /// </summary>
        /// <param name="from">The start time</param>
        /// <param name="to">The end time</param>
        public TimeRange(DateTime from, DateTime to)
        {
            // Comparing a Utc time with a Local time would compare raw ticks and give wrong
            // ordering, so mixed kinds are rejected outright.
            if (from.Kind != to.Kind)
            {
                throw new ArgumentException("Cannot create time range with mixed kind");
            }

            // A zero or negative length gives an empty range rather than an exception; From and To
            // then stay at DateTime.MinValue.
            if(to <= from)
            {
                // Because From and To are left at their defaults, callers must check IsEmpty
                // before using From, To, Duration or Kind.
                IsEmpty = true;
                return;
            }

            IsEmpty = false;
            From = from;
            To = to;
        }

        /// <summary>
        /// Constructs a new instance representing a non-existing time interval
        /// </summary>
        private TimeRange() 
        {
            IsEmpty = true;
        }

        /// <summary>
        /// Gets an instance representing a non-existing time interval
        /// </summary>
        /// <remarks>
        /// IsEmpty is true, however, From and To can hold arbitrary values
        /// </remarks>
        public static TimeRange Empty => new TimeRange();

        /// <summary>
        /// Specifies if the instance represent an empty/null time interval
        /// </summary>
        public bool IsEmpty { get; }
        /// <summary>
        /// Gets the start time of the time interval
        /// </summary>
        public DateTime From { get; }
        /// <summary>
        /// Gets the end time of the time interval
        /// </summary>
        public DateTime To { get; }
        /// <summary>
        /// Gets the duration of the time interval
        /// </summary>
        public TimeSpan Duration { get => To - From; }
        /// <summary>
        /// Gets the DateTimeKind of the start and end time
        /// </summary>
        public DateTimeKind Kind => From.Kind;

        /// <summary>
        /// Sums two TimeRange instances
        /// </summary>
        /// <param name="a">A single TimeRange instance</param>
        /// <param name="b">Another single TimeRange instance</param>
        /// <remarks>
        /// Will merge the two intervals. If <paramref name="a"/> and <paramref name="b"/> are not continues
        /// e.g. a does not end where b starts (or reverse), then the method throws
        /// </remarks>
        public static TimeRange operator +(TimeRange a, TimeRange b)
        {
            // Empty is the identity for addition, so reports can be summed starting from an empty
            // range.
            if (a.IsEmpty) { return b; }
            if (b.IsEmpty) { return a; }

            if (a.Kind != b.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            // Touching ranges merge: 10:00-11:00 plus 11:00-12:00 gives 10:00-12:00, while a gap
            // of even one tick throws.
            if (a.To < b.From || b.To < a.From)
            {
                throw new ArgumentException($"Cannot create continous time range ([{a}] + [{b}])");
            }

            // GetMinTime and GetMaxTime keep the kind of their first argument, which is safe
            // because both kinds were checked equal above.
            return new TimeRange(GetMinTime(a.From, b.From), GetMaxTime(a.To, b.To));
        }

        /// <summary>
        /// Subtracts one TimeRanges instance with another TimeRange instance
        /// </summary>
        /// <param name="a">A single TimeRange instance</param>
        /// <param name="b">Another single TimeRange instance</param>
        /// <remarks>
        /// Will subtract <paramref name="b"/> from <paramref name="a"/>. <paramref name="b"/> has to overlap either
        /// the beginning (in which case the return value begins at b.To) or the end (in which case the 
        /// return value ends at b.From) of a.</remarks>
        public static TimeRange operator -(TimeRange a, TimeRange b)
        {
            // Subtracting anything from an empty range stays empty; subtracting an empty range
            // leaves a unchanged.
            if (a.IsEmpty) { return TimeRange.Empty; }
            if (b.IsEmpty) { return a; }

            if (a.Kind != b.Kind)
            {
                throw new ArgumentException("Mixing different DateTimeKind is not supported");
            }

            TimeRange result;
            // b covering the start trims the front: 10:00-12:00 minus 09:00-11:00 gives
            // 11:00-12:00. If b covers all of a, the result is empty.
            if (b.From <= a.From)
            {
                result = new TimeRange(GetMaxTime(a.From, b.To), a.To);
            }
            else if (b.To >= a.To)
            {
                // b covering the end trims the back: 10:00-12:00 minus 11:00-13:00 gives
                // 10:00-11:00.
                result = new TimeRange(a.From, GetMinTime(a.To, b.From));
            }
            else
            {
                // b lying strictly inside a would leave two pieces, which a single TimeRange
                // cannot hold.
                throw new ArgumentException($"Cannot create continous time range ([{a}] - [{b}])");
            }

            return result;
        }

        /// <summary>
        /// Specifies whether this instance and obj have the same value
        /// </summary>
        /// <param name="obj">The object to compare with</param>
        /// <returns>True if the two object values are equal</returns>
        public override bool Equals(object obj)
        {
            // IsEmpty and Kind are not compared; empty ranges all have default From and To and so
            // compare equal to each other.
            return obj is TimeRange range &&
                   From == range.From &&
                   To == range.To;
        }

        /// <summary>
        /// Returns the hash code of this instance 
        /// </summary>
        /// <returns>The hash code of this instance</returns>
        public override int GetHashCode()
        {
            var hashCode = -1676728671;
            hashCode = hashCode * -1521134295 + From.GetHashCode();
            hashCode = hashCode * -1521134295 + To.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Returns the string representation of this instance 
        /// </summary>
        /// <returns>The string representation of this instance</returns>
        public override string ToString()
        {
            if (IsEmpty) { return "<Empty time-range>"; }
            // Both ends are converted to local time for display only; the stored values keep their
            // kind.
            return $"{From.ToLocalTime()} -> {To.ToLocalTime()}";
        }

        /// <summary>
        /// Gets the smallest of two times
        /// </summary>
        /// <param name="a">One time</param>
        /// <param name="b">Another time</param>
        /// <returns>The smallest of the two times</returns>
        private static DateTime GetMinTime(DateTime a, DateTime b) => new DateTime(Math.Min(a.Ticks, b.Ticks), a.Kind);
        /// <summary>
        /// Gets the largest of two times
        /// </summary>
        /// <param name="a">One time</param>
        /// <param name="b">Another time</param>
        /// <returns>The largest of the two times</returns>
        private static DateTime GetMaxTime(DateTime a, DateTime b) => new DateTime(Math.Max(a.Ticks, b.Ticks), a.Kind);
    }
}
