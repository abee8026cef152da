using System;

namespace ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS
{
    /// <summary>
    /// Range with optional ends. A null start or end means the range is open on that side and is
    /// treated as double.MinValue or double.MaxValue. Equality is exact and has no tolerance, while
    /// IsInside widens the ends slightly.
    /// </summary>
    public struct RangeLimit : IEquatable<RangeLimit>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RangeLimit"/> struct.
        /// </summary>
        /// <param name="startValue">Метрическое число начала диапазона.</param>
        /// <param name="endValue">Метрическое число конца диапазона.</param>
        public RangeLimit(double? startValue, double? endValue)
        {
            this.StartValue = startValue;
            this.EndValue = endValue;
        }
        /// <summary>
        /// Gets метрическое число начала диапазона.
        /// </summary>
        public double? StartValue { get; set; }
        /// <summary>
        /// Gets метрическое число конца диапазона.
        /// </summary>
        public double? EndValue { get; set; }
        #region IEQUATABLE
        /// <summary>
        /// Both ends of this range are shifted up by 1e-5, with missing ends left open. The
        /// argument's missing ends are likewise treated as open, without the shift.
        /// Example: this [0,10] against [10,20] gives true,
        /// because 10.00001 lies strictly inside (10,20).
        /// </summary>
        public bool Intersects(RangeLimit rangeLimit)
        {
            double thisStart = (StartValue.HasValue) ? StartValue.Value + 0.00001 : double.MinValue;
            double thisEnd = (EndValue.HasValue) ? EndValue.Value + 0.00001 : double.MaxValue;

            // True when either shifted end of this range lies strictly inside the other range, or
            // when either range lies wholly inside the other.
            if (IsAnyInside(thisStart, thisEnd, rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble()) ||
                AreBothInside(thisStart, thisEnd, rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble()) ||
                AreBothInside(rangeLimit.GetStartValueDouble(), rangeLimit.GetEndValueDouble(), thisStart, thisEnd))
                return true;

            return false;
        }

        /// <summary>
        /// Фильтр возможных случаев.
        /// </summary>
        private bool AreBothInside(double value1, double value2, double value3, double value4)
        {
            return IsInside(value1, value3, value4)
                && IsInside(value2, value3, value4);
        }
        /// <summary>
        /// Фильтр возможных случаев.
        /// </summary>
        private bool IsAnyInside(double value1, double value2, double value3, double value4)
        {
            return IsInside(value1, value3, value4)
                || IsInside(value2, value3, value4);
        }
        /// <summary>
        /// Фильтр возможных случаев.
        /// </summary>
        private bool IsInside(double value2, double value3, double value4)
        {
            return value2 > value3 && value2 < value4;
        }
        /// <summary>
        /// Определяет входит ли значение в диапазон.
        /// </summary>
        public bool IsInside(double value)
        {
            double start = GetRangeStart();
            double end = GetRangeEnd();
            return value > start && value < end;
        }
        /// <summary>
        /// Определяет конец диапазона с учетом безопасного округления.
        /// </summary>
        private double GetRangeEnd()
        {
            // Scaling by 1 + sign*1e-5 always moves the end away from the range: 20 becomes
            // 20.0002 and -10 becomes -9.9999.
            if (EndValue is null)
                return double.MaxValue;

            // Scaling zero would not move it, so a fixed small positive end is used instead.
            if (Math.Abs(EndValue.Value) < 1e-15)
                return 1e-10;

            int weakSign = Math.Sign(EndValue.Value);
            double specSign = 1.0 + weakSign * 1e-5;
            return EndValue.Value * specSign;
        }
        /// <summary>
        /// Определяет начало диапазона с учетом безопасного округления.
        /// </summary>
        private double GetRangeStart()
        {
            // Scaling by 1 - sign*1e-5 always moves the start outward: 10 becomes 9.9999 and -10
            // becomes -10.0001.
            if (StartValue is null)
                return double.MinValue;

            // Scaling zero would not move it, so a fixed small negative start is used instead.
            if (Math.Abs(StartValue.Value) < 1e-15)
                return -1e-10;

            int weakSign = Math.Sign(StartValue.Value);
            double specSign = 1.0 + weakSign * -1e-5;
            return StartValue.Value * specSign;
        }
        public bool Equals(RangeLimit other)
        {
            return Nullable.Equals(StartValue, other.StartValue) && Nullable.Equals(EndValue, other.EndValue);
        }

        public override bool Equals(object obj)
        {
            if (obj is RangeLimit rangeLimit)
                return Equals(rangeLimit);
            return false;
        }

        /// <summary>
        /// Built from the same two nullable values that Equals compares, so equal instances hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (StartValue.GetHashCode() * 397) ^ EndValue.GetHashCode();
            }
        }
        #endregion
        /// <summary>
        /// Клонирует экземпляр начального ренджа по значениям
        /// </summary>
        /// <returns>Ренжа и лимита.</returns>
        public RangeLimit Clone()
        {
            return new RangeLimit(StartValue, EndValue);
        }
        /// <summary>
        /// Use this property for gettint start value in double instead of double?.
        /// </summary>
        public double GetStartValueDouble()
        {
            return StartValue ?? double.MinValue;
        }
        /// <summary>
        /// Use this property for gettint end value in double instead of double?.
        /// </summary>
        public double GetEndValueDouble()
        {
            return EndValue ?? double.MaxValue;
        }
    }
}
