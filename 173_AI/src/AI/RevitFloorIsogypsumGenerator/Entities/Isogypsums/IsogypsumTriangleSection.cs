using System;
using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет разрез треугольника с целевой высотной отметкой. Отрезок
    /// разреза имеет направление в сторону большей отметки другой точки
    /// разреза в пределах треугольника.
    /// </summary>
    public class IsogypsumTriangleSection
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly double _elevation;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly XYZ _startPoint;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly XYZ _endPoint;

        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumTriangleSection"/>.
        /// </summary>
        /// <param name="startPoint">
        /// Точка разреза с минимальной высотной отметкой в пределах
        /// треугольника.
        /// </param>
        /// <param name="endPoint">
        /// Точка разреза с максимальной высотной отметкой в пределах
        /// треугольника.
        /// </param>
        public IsogypsumTriangleSection(XYZ startPoint, XYZ endPoint)
        {
            _startPoint = startPoint;
            _endPoint = endPoint;
            // Elevation is the start point's Z rounded to three decimals, so sections at one
            // target height compare equal despite floating-point noise.
            _elevation = Math.Round(startPoint.Z, 3);
        }

        /// <summary>
        /// Получает целевую высотную отметку для разреза в пределах
        /// треугольника.
        /// </summary>
        public double Elevation =>
            _elevation;

        /// <summary>
        /// Получает точку разреза с минимальной высотной отметкой в
        /// пределах треугольника.
        /// </summary>
        public XYZ StartPoint =>
            _startPoint;

        /// <summary>
        /// Получает точку разреза с максимальной высотной отметкой в
        /// пределах треугольника.
        /// </summary>
        public XYZ EndPoint => _endPoint;

        /// <summary>
        /// Создает новый разрез, начало и конец которого находятся
        /// в противоположном направлении относительно
        /// текущего разреза.
        /// </summary>
        /// <returns>
        /// Рассчитанный разрез треугольника.
        /// </returns>
        public IsogypsumTriangleSection CreateReversed() =>
            new IsogypsumTriangleSection(EndPoint, StartPoint);

        /// <summary>
        /// Выполняет дискретизацию отрезка разреза треугольника с заданной
        /// длиной шага.
        /// </summary>
        /// <param name="tessellationLength">
        /// Длина отрезка, которая применяется в процессе дискретизации.
        /// </param>
        /// <returns>
        /// Перечень выборочных точек разреза треугольника.
        /// </returns>
        public IEnumerable<XYZ> GetPoints(double tessellationLength)
        {
            var direction = GetDirection();

            IEnumerable<XYZ> result;

            // A degenerate section has no direction, so it yields only its start point.
            if (direction.IsAlmostEqualTo(XYZ.Zero))
            {
                result = new[] { StartPoint };
            }

            else
            {
                var list = new List<XYZ>();

                var length = (EndPoint - StartPoint).GetLength();

                // The tolerant comparison keeps a sample at the exact end length. Example: length
                // 1.0, step 0.25 gives samples at 0, 0.25, 0.5, 0.75, 1.0, then the end point is
                // added again.
                for (double i = 0; i.IsAlmostEqualToOrLessThan(length);
                    i += tessellationLength)
                {
                    list.Add(StartPoint + i * direction);
                }

                // The end point is always appended because the last sample may fall short of it.
                list.Add(EndPoint);

                result = list;
            }

            return result;
        }

        /// <summary>
        /// Получает направление разреза треугольника.
        /// </summary>
        /// <returns>
        /// Нормализованное направление разреза треугольника.
        /// </returns>
        public XYZ GetDirection() =>
            (EndPoint - StartPoint).Normalize();
    }
}
