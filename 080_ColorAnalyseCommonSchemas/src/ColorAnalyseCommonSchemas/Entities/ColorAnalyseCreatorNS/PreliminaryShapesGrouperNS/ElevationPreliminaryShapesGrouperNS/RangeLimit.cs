/*
 * Models a numeric interval whose missing bounds are open, and answers whether two such intervals
 * overlap or whether a value falls inside, both with a small tolerance. Intersects compares
 * shifted bounds of this instance with the raw bounds of the argument through the private
 * strict-inequality helpers. IsInside instead widens each bound in proportion to its size.
 * Equality and hashing use the two nullable bounds exactly, with no tolerance.
 */
using System;

namespace ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS
{
    public struct RangeLimit : IEquatable<RangeLimit>
    {
        public RangeLimit(double? startValue, double? endValue)
        {
            StartValue = startValue;
            EndValue = endValue;
        }

        public double? StartValue { get; set; }
        public double? EndValue { get; set; }

        /// <summary>
        /// Overlap test in three checks: either shifted bound of this range lies strictly inside
        /// the argument, or this range lies inside it, or it lies inside this range. Both bounds
        /// move up by 1e-5, so for this [0,10] a range [10,20] intersects (10.00001 falls in
        /// (10,20)), while for this [10,20] a range [0,10] does not.
        /// </summary>
        public bool Intersects(RangeLimit rangeLimit)
        {
            // A null bound of this range becomes double.MinValue or double.MaxValue, which leaves
            // that side open.
            double startValueArea = StartValue.HasValue ? StartValue.Value + 1e-5 : double.MinValue;
            double endValueArea = EndValue.HasValue ? EndValue.Value + 1e-5 : double.MaxValue;
            // A null bound of the argument is likewise open, without the shift.
            if (IsAnyValueInRange(startValueArea, endValueArea, rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble()))
                return true;
            if (AreAllValuesInRange(startValueArea, endValueArea, rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble()))
                return true;
            if (AreAllValuesInRange(rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble(), startValueArea, endValueArea))
                return true;
            return false;
        }

        private bool AreAllValuesInRange(double minValue, double maxValue, double rangeStart, double rangeEnd)
        {
            return IsValueInRange(minValue, rangeStart, rangeEnd) &&
                   IsValueInRange(maxValue, rangeStart, rangeEnd);
        }

        private bool IsAnyValueInRange(double minValue, double maxValue, double rangeStart, double rangeEnd)
        {
            return IsValueInRange(minValue, rangeStart, rangeEnd) ||
                   IsValueInRange(maxValue, rangeStart, rangeEnd);
        }

        private bool IsValueInRange(double value, double rangeStart, double rangeEnd)
        {
            // Strict on both sides, so a value equal to either end counts as outside.
            return value > rangeStart && value < rangeEnd;
        }

        public bool IsInside(double value)
        {
            // Bounds widen by a relative 1e-5: for [100,200] the limits become 99.999 and 200.002,
            // so 200.001 is inside and 200.002, by the strict test, is not.
            double startValue = GetStartValueWithTolarance();
            double endValue = GetEndValueWithTolarance();
            return value > startValue && value < endValue;
        }

        private double GetEndValueWithTolarance()
        {
            if (!EndValue.HasValue)
                return double.MaxValue;
            // A bound near zero (under 1e-15 in size) would gain nothing from relative widening,
            // so a fixed 1e-10 is used instead.
            if (Math.Abs(EndValue.Value) < 1e-15)
                return 1e-10;
            // The sign keeps the widening outward for negative bounds: an end of -100 gives -100 *
            // (1 - 1e-5) = -99.999.
            int sign = Math.Sign(EndValue.Value);
            return EndValue.Value * (1 + (sign * 1e-5));
        }

        private double GetStartValueWithTolarance()
        {
            if (!StartValue.HasValue)
                return double.MinValue;
            if (Math.Abs(StartValue.Value) < 1e-15)
                return -1e-10;
            int sign = Math.Sign(StartValue.Value);
            return StartValue.Value * (1 - (sign * 1e-5));
        }

        public bool Equals(RangeLimit other)
        {
            // Nullable equality: two nulls match, a null and a value do not, and no tolerance
            // applies.
            return StartValue.Equals(other.StartValue) && EndValue.Equals(other.EndValue);
        }

        public override bool Equals(object obj)
        {
            return obj is RangeLimit limit && Equals(limit);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null bound hashes to 0; unchecked lets the multiply wrap instead of throwing.
                return (StartValue.GetHashCode() * 397) ^ EndValue.GetHashCode();
            }
        }

        public RangeLimit Clone()
        {
            return new RangeLimit(StartValue, EndValue);
        }

        public double GetStartValueDouble()
        {
            // Null maps to the open end double.MinValue, and GetEndValueDouble does the same with
            // double.MaxValue.
            return StartValue ?? double.MinValue;
        }

        public double GetEndValueDouble()
        {
            return EndValue ?? double.MaxValue;
        }
    }
}
