namespace AlignmentCreator.Geometry.Curves
{
    using System.Diagnostics;
    using ArrangeWalls.Common.CurvesUtils;

    /// <summary>
    /// Представляет математический отрезок и не является прямой линией;
    /// имеет конечную длину. Моделируется, как два двумерных вектора
    /// которые указывают на начальную и конечную точки. Отрезок - элемент плоскосности.
    /// </summary>
    public readonly struct LineSegment
    {
        /// <summary>
        /// A default instance has both ends at (0, 0).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly System.Windows.Point from;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly System.Windows.Point to;

        /// <summary>
        /// Инициализирует новый экземпляр структуры <see cref="LineSegment"/>.
        /// </summary>
        public LineSegment(System.Windows.Point from, System.Windows.Point to)
            : this()
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Первая конечная точка отрезка.
        /// </summary>
        public System.Windows.Point From => this.from;

        /// <summary>
        /// Вторая конечная точка отрезка.
        /// </summary>
        public System.Windows.Point To => this.to;

        /// <summary>
        /// Возвращает длину отрезка.
        /// </summary>
        public double Length => GeometryTools.Distance(this.From, this.To);

        /// <summary>
        /// Возвращает нормализованный вектор, представляющий направление вдоль отрезка.
        /// </summary>
        public System.Windows.Point Direction =>
            GeometryTools.Normalize(GeometryTools.Subtract(this.To, this.From));

        /// <summary>
        /// Возвращает нормализованный вектор, ортогональный отрезку.
        /// </summary>
        public System.Windows.Point Normal => GeometryTools.Normalize(
            new System.Windows.Point(this.From.Y - this.To.Y, this.To.X - this.From.X));

        /// <summary>
        /// Возвращает значение, указывающее, является ли отрезок конечным.
        /// </summary>
        /// <value><c>true</c>, если отрезок конечный; в противном случае, <c>false</c>.</value>
        public bool IsFinite => !double.IsNaN(this.From.X) && !double.IsNaN(this.From.Y)
                                                           && !double.IsNaN(this.To.X) && !double.IsNaN(this.To.Y);

        /// <summary>
        /// Вычисляет, содержит ли отрезок указанную точку.
        /// </summary>
        /// <returns><c>true</c>, если точка принадлежит отрезку; в противном случае, <c>false</c>.</returns>
        public bool Contains(System.Windows.Point target, bool inclusive = true)
        {
            // A segment that TryJoin cannot turn into a line contains no point.
            if (GeometryTools.TryJoin(this.From, this.To, out GeometryTools.InfiniteLine line))
            {
                // The target is first projected onto the infinite line, so its distance from the
                // segment is ignored and only its position along it counts.
                target = line.Project(target);

                var direction = this.Direction;
                // u is the fraction along the segment: 0 at From, 1 at To, and for example 0.5 at
                // the midpoint.
                double u = GeometryTools.Dot(direction, GeometryTools.Subtract(target, this.From)) /
                           GeometryTools.Dot(direction, GeometryTools.Subtract(this.To, this.From));

                // Inclusive mode accepts both ends. Exclusive mode requires u to stay the fixed
                // margin away from each end.
                return inclusive ? u >= 0 && u <= 1 : u > 0 + 1.9073486328125E-06 && u < 1 - 1.9073486328125E-06;
            }

            return false;
        }

        /// <summary>
        /// Возвращает значение, указывающее, пересекает ли этот экземпляр указанный отрезок.
        /// </summary>
        /// <returns><c>true</c>, если этот экземпляр пересекает указанный отрезок; в противном случае, <c>false</c>.</returns>
        public bool TryIntersect(LineSegment other, out System.Windows.Point point, bool inclusive = true)
        {

            System.Windows.Point result;

            if (!GeometryTools.TryJoin(this.From, this.To, out GeometryTools.InfiniteLine line1) ||
                !GeometryTools.TryJoin(other.From, other.To, out GeometryTools.InfiniteLine line2))
            {
                point = default;
                return false;
            }

            if (!GeometryTools.TryMeet(line1, line2, out result))
            {
                point = result;
                return false;
            }

            // point holds the meeting point of the infinite lines even when false is returned
            // because that point lies outside either segment.
            point = result;
            return this.Contains(result, inclusive) && other.Contains(result, inclusive);
        }
        /// <inheritdoc />
        public override string ToString()
        {
            return $"({this.From}, {this.To})";
        }
    }
}
