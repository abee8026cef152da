using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Предоставляет возможность управления петлей разрезов треугольников.
    /// </summary>
    public class IsogypsumTriangleSectionLoop
        : IEnumerable<IsogypsumTriangleSection>
    {
        // Представляет список разрезов треугольников.
        private readonly List<IsogypsumTriangleSection> _sections =
            new List<IsogypsumTriangleSection>();

        // Представляет длину кривой короткой изогипсы.
        private readonly double _applicationShortIsogypsumCurveLength =
            UnitUtils.ConvertToInternalUnits(
                0.8, UnitTypeId.Millimeters);

        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="IsogypsumTriangleSectionLoop"/>.
        /// </summary>
        /// <param name="startSection">
        /// Разрез, который начинает петлю.
        /// </param>
        public IsogypsumTriangleSectionLoop(
            IsogypsumTriangleSection startSection) =>
            _sections.Add(startSection);

        // Создает новый экземпляр класса
        // IsogypsumTriangleSectionLoop.
        private IsogypsumTriangleSectionLoop(
            List<IsogypsumTriangleSection> sections) =>
            _sections = sections;

        /// <summary>
        /// Получает начальную точку контура для первого разреза.
        /// </summary>
        public XYZ StartPoint => _sections[0].StartPoint;

        /// <summary>
        /// Получает конечную точку контура для последнего разреза.
        /// </summary>
        public XYZ EndPoint =>
            _sections[_sections.Count - 1].EndPoint;

        /// <summary>
        /// Создает перечень кривых в модели, построенных по дискретным точкам
        /// разрезов с целью моделирования изогипсы.
        /// </summary>
        /// <param name="applicationShortCurveTolerance">
        /// Допустимая длина кривой короткой изогипсы.
        /// </param>
        /// <param name="tessellationLength">
        /// Длина отрезка, которая применяется в процессе дискретизации
        /// сплайнов кривых коротких изогипс.
        /// </param>
        /// <returns>
        /// Перечень кривых моделей, вычисленных на основе перечня разрезов.
        /// </returns>
        public IEnumerable<Curve> CreateIsogypsums(
            double applicationShortCurveTolerance, double tessellationLength)
        {
            // The polyline always starts at the first section's start point; interior samples
            // closer than the tolerance to the last kept point or to the loop end are skipped so
            // the spline gets no near-duplicate points.
            var points = new List<XYZ>
            {
                _sections[0].StartPoint
            };

            var lastPoint = _sections[_sections.Count - 1].EndPoint;

            foreach (var point in _sections.SelectMany(section =>
                section.GetPoints(tessellationLength)))
            {
                var isMore =
                    point.DistanceTo(points[points.Count - 1])
                        .IsMoreThan(applicationShortCurveTolerance) &&
                    point.DistanceTo(lastPoint)
                        .IsMoreThan(applicationShortCurveTolerance);

                if (isMore)
                {
                    points.Add(point);
                }
            }

            {
                // The loop end is added last and only when it is far enough from the previous kept
                // point; otherwise that point stands in for it.
                var isMore =
                    lastPoint.DistanceTo(points[points.Count - 1])
                        .IsMoreThan(applicationShortCurveTolerance);

                if (isMore)
                {
                    points.Add(lastPoint);
                }
            }

            IEnumerable<Curve> result;

            // HermiteSpline needs at least two points, so a shorter list yields no curves.
            if (points.Count < 2)
            {
                result = Enumerable.Empty<Curve>();
            }

            else if (_sections
                .Select(section => section.StartPoint)
                .IsEmpty(point => !point.IsZeroLength()))
            {
                result = CreateIsogypsums(
                    HermiteSpline.Create(points, false));
            }

            else
            {
                // Tangents are the first and last start points that are not zero-length vectors,
                // taken from the section list.
                var startTangent = _sections
                    .Select(section => section.StartPoint)
                    .First(point => !point.IsZeroLength());

                var endTangent = _sections
                    .AsEnumerable()
                    .Reverse()
                    .Select(section => section.StartPoint)
                    .First(point => !point.IsZeroLength());

                var tangents = new HermiteSplineTangents
                {
                    StartTangent = startTangent,
                    EndTangent = endTangent
                };

                result = CreateIsogypsums(
                    HermiteSpline.Create(points, false, tangents));
            }

            return result;
        }

        /// <summary>
        /// Пытается добавить новый разрез в контуре, если он прикасается
        /// к началу или к концу контура.
        /// </summary>
        /// <param name="section">
        /// Разрез, который требуется добавить.
        /// </param>
        /// <returns>
        /// <c>True</c>: если прикасание произошло.
        /// <c>False</c>: во всех других случаях.
        /// </returns>
        public bool TryAdd(IsogypsumTriangleSection section) =>
            TryAddInEnd(section) ||
            TryAddInStart(section);

        /// <summary>
        /// Пытается добавить новый контур, если его разрезы прикасаются
        /// к началу или к концу разрезов.
        /// </summary>
        /// <param name="sectionLoop">
        /// Контур, который требуется добавить.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// <c>True</c>: если прикасание произошло.
        /// <c>False</c>: во всех других случаях.
        /// </returns>
        public bool TryAdd(
            IsogypsumTriangleSectionLoop sectionLoop, double tolerance) =>
                TryAddInEnd(sectionLoop, tolerance) ||
                TryAddInStart(sectionLoop, tolerance);

        /// <summary>
        /// Создает новую петлю разрезов, направление которых
        /// противоположно направлению разрезов
        /// текущего контура.
        /// </summary>
        /// <returns>
        /// Рассчитанная петля разрезов треугольника.
        /// </returns>
        public IsogypsumTriangleSectionLoop CreateReversed()
        {
            // Each section is flipped and the order reversed, so the new loop still runs head to
            // tail.
            var sections = _sections
                .Select(section => section.CreateReversed())
                .Reverse()
                .ToList();

            var result = new IsogypsumTriangleSectionLoop(sections);

            return result;
        }

        /// <inheritdoc cref="IEnumerable{T}.GetEnumerator" />
        public IEnumerator<IsogypsumTriangleSection> GetEnumerator() =>
            _sections.GetEnumerator();

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Пытается выполнить прикасание к концу контура
        /// для разреза.
        /// </summary>
        /// <param name="section">
        /// Разрез, для которого выполняется попытка добавления.
        /// </param>
        /// <returns>
        /// Если попытка добавления увенчалась успехом, возвращается 1.
        /// В других случаях возвращается 0.
        /// </returns>
        private bool TryAddInEnd(IsogypsumTriangleSection section)
        {
            // Only the last section is compared, so a section can join only at the current open
            // end.
            var preparedSection = GetInEnd(
                section, _sections.Last());

            bool result;

            if (preparedSection == null)
            {
                result = false;
            }

            else
            {
                _sections.Add(preparedSection);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Пытается выполнить прикасание к началу контура
        /// для разреза.
        /// </summary>
        /// <param name="section">
        /// Разрез, для которого выполняется попытка добавления.
        /// </param>
        /// <returns>
        /// Если попытка добавления увенчалась успехом, возвращается 1.
        /// В других случаях возвращается 0.
        /// </returns>
        private bool TryAddInStart(IsogypsumTriangleSection section)
        {
            var preparedSection = GetInStart(
                section, _sections.First());

            bool result;

            if (preparedSection == null)
            {
                result = false;
            }

            else
            {
                _sections.Insert(0, preparedSection);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Пытается выполнить прикасание к концу контура
        /// для контура.
        /// </summary>
        /// <param name="loop">
        /// Контур, для которого выполняется попытка добавления.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// Если попытка добавления увенчалась успехом, возвращается 1.
        /// В других случаях возвращается 0.
        /// </returns>
        private bool TryAddInEnd(
            IsogypsumTriangleSectionLoop loop, double tolerance)
        {
            var preparedLoop = GetInEnd(loop, tolerance);

            bool result;

            if (preparedLoop == null)
            {
                result = false;
            }

            else
            {
                _sections.AddRange(preparedLoop);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Пытается выполнить прикасание к началу контура
        /// для контура.
        /// </summary>
        /// <param name="loop">
        /// Контур, для которого выполняется попытка добавления.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// Если попытка добавления увенчалась успехом, возвращается 1.
        /// В других случаях возвращается 0.
        /// </returns>
        private bool TryAddInStart(
            IsogypsumTriangleSectionLoop loop, double tolerance)
        {
            var preparedLoop = GetInStart(loop, tolerance);

            bool result;

            if (preparedLoop == null)
            {
                result = false;
            }

            else
            {
                // Union also removes duplicate section references that both sequences share.
                var union =
                    preparedLoop
                        .Union(_sections)
                        .ToList();

                _sections.Clear();
                _sections.AddRange(union);

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Получает прикасающую преобразованную последовательность
        /// разрезов для добавления в контур.
        /// </summary>
        /// <param name="left">
        /// Разрез, который должен быть добавлен в контур.
        /// </param>
        /// <param name="right">
        /// Разрез контура, к которому должен быть добавлен разрез.
        /// </param>
        /// <returns>
        /// Преобразованная последовательность разрезов для добавления
        /// в контур.
        /// </returns>
        private static IsogypsumTriangleSection GetInEnd(
            IsogypsumTriangleSection left,
            IsogypsumTriangleSection right)
        {
            IsogypsumTriangleSection result;

            // A section joins the end if its start meets the loop end, or after reversal if its
            // end does.
            if (left.StartPoint.IsAlmostEqualTo(right.EndPoint))
            {
                result = left;
            }

            else if (left.EndPoint.IsAlmostEqualTo(right.EndPoint))
            {
                result = left.CreateReversed();
            }

            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Получает прикасающий преобразованный разрез для добавления
        /// в контур.
        /// </summary>
        /// <param name="left">
        /// Разрез, который должен быть добавлен в контур.
        /// </param>
        /// <param name="right">
        /// Разрез контура, к которому должен быть добавлен разрез.
        /// </param>
        /// <returns>
        /// Преобразованный разрез для добавления в контур.
        /// </returns>
        private static IsogypsumTriangleSection GetInStart(
            IsogypsumTriangleSection left,
            IsogypsumTriangleSection right)
        {
            IsogypsumTriangleSection result;

            // Mirror of GetInEnd: the section must end where the loop starts, or is reversed if
            // its start meets it.
            if (left.EndPoint.IsAlmostEqualTo(right.StartPoint))
            {
                result = left;
            }

            else if (left.StartPoint.IsAlmostEqualTo(right.StartPoint))
            {
                result = left.CreateReversed();
            }

            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Получает прикасающий преобразованный контур для добавления
        /// в контур.
        /// </summary>
        /// <param name="loop">
        /// Контур, который должен быть добавлен в контур.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// Преобразованный контур для добавления в контур.
        /// </returns>
        private IsogypsumTriangleSectionLoop GetInEnd(
            IsogypsumTriangleSectionLoop loop, double tolerance)
        {
            IsogypsumTriangleSectionLoop result;

            // Loops are joined by distance with the given tolerance, not by exact point equality
            // as for single sections.
            if (loop.StartPoint.DistanceTo(EndPoint).IsLessThan(tolerance))
            {
                result = loop;
            }

            else if (
                loop.EndPoint.DistanceTo(EndPoint).IsLessThan(tolerance))
            {
                result = loop.CreateReversed();
            }

            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Получает прикасающий преобразованный контур для добавления
        /// в контур.
        /// </summary>
        /// <param name="loop">
        /// Контур, который должен быть добавлен в контур.
        /// </param>
        /// <param name="tolerance">
        /// Допустимая длина расстояния между двумя потенциально
        /// касающимися точками разрезов.
        /// </param>
        /// <returns>
        /// Преобразованный контур для добавления в контур.
        /// </returns>
        private IsogypsumTriangleSectionLoop GetInStart(
            IsogypsumTriangleSectionLoop loop, double tolerance)
        {
            IsogypsumTriangleSectionLoop result;

            if (loop.EndPoint.DistanceTo(StartPoint).IsLessThan(tolerance))
            {
                result = loop;
            }

            else if (
                loop.StartPoint.DistanceTo(StartPoint)
                    .IsLessThan(tolerance))
            {
                result = loop.CreateReversed();
            }

            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Создает перечень кривых для представления зоны изогипсы заданной
        /// кривой.
        /// <para/>
        /// Каждая кривая имеет не менее
        /// <see cref="_applicationShortIsogypsumCurveLength"/> длину.
        /// </summary>
        /// <param name="curve">Кривая изогипсы.</param>
        /// <returns>
        /// Перечень кривых, представляющих зону изогипсы заданной кривой.
        /// </returns>
        private IEnumerable<Curve> CreateIsogypsums(Curve curve)
        {
            IEnumerable<Curve> result;

            if (curve == null)
            {
                result = new List<Curve>();
            }

            else if (
                curve.Length.IsLessThan(
                    _applicationShortIsogypsumCurveLength))
            {
                result = Enumerable.Empty<Curve>();
            }

            else
            {
                // A curve whose end points are closer than the minimum length is taken as closed
                // or nearly closed.
                var distanceBetweenCurveEndPoints =
                    curve.GetEndPoint(0)
                        .DistanceTo(curve.GetEndPoint(1));

                var isMoreThanOrEqualsLength =
                    distanceBetweenCurveEndPoints
                        .IsAlmostEqualToOrMoreThan(
                            _applicationShortIsogypsumCurveLength);

                if (isMoreThanOrEqualsLength)
                {
                    var curves = new[]
                    {
                        curve
                    };

                    result = curves;
                }

                else
                {
                    Curve leftPart = curve.Clone();

                    try
                    {
                        // Halving the parameter range splits the curve in two; if MakeBound
                        // throws, that half becomes null and then yields an empty list.
                        leftPart.MakeBound(
                            curve.GetEndParameter(0),
                            0.5 * (curve.GetEndParameter(1) +
                                   curve.GetEndParameter(0)));
                    }

                    catch
                    {
                        leftPart = null;
                    }

                    Curve rightPart = curve.Clone();

                    try
                    {
                        rightPart.MakeBound(
                            0.5 * (curve.GetEndParameter(1) +
                                   curve.GetEndParameter(0)),
                            curve.GetEndParameter(1));
                    }

                    catch
                    {
                        rightPart = null;
                    }

                    // Recursion stops once a piece is shorter than the minimum length or its ends
                    // lie far enough apart.
                    result =
                        CreateIsogypsums(leftPart)
                            .Union(CreateIsogypsums(rightPart));
                }
            }

            return result;
        }
    }
}
