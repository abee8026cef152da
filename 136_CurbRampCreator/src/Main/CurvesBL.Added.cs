using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Main
{
    // A member of 136's CurvesBL that 156's ramp code calls: CurvesBL is built from 156, whose copy lacks it.
    public static partial class CurvesBL
    {
        /// <summary>
        /// True only when the first curve is a line or a two- or three-point straight spline and
        /// every other curve runs in the same plan direction; an empty list is false.
        /// </summary>
        public static bool IsItStraightEdge(Application app, List<Curve> edgeCurves)
        {
            bool res = true;
            var firstCurve = edgeCurves.FirstOrDefault();
            if (firstCurve != null)
            {
                var isFlat = false;
                var normal = XYZ.BasisX;

                if (firstCurve is Line firstL)
                {
                    isFlat = true;
                    // The direction is flattened but not normalized, so a sloped first line gives
                    // a shorter vector than the unit directions it is compared with.
                    normal = new XYZ(firstL.Direction.X, firstL.Direction.Y, 0);
                }
                else if (firstCurve is HermiteSpline spline)
                {
                    if (spline.ControlPoints.Count == 2 || spline.ControlPoints.Count == 3)
                    {
                        if (spline.ControlPoints.Count == 2)
                        {
                            if (spline.ControlPoints[0].DistanceTo(spline.ControlPoints[1]) >= app.ShortCurveTolerance)
                            {
                                var lineInSpline = Line.CreateBound(spline.ControlPoints[0], spline.ControlPoints[1]);
                                isFlat = true;
                                normal = new XYZ(lineInSpline.Direction.X, lineInSpline.Direction.Y, 0);
                            }
                        }

                        // Надо перепроверять ситуацию. Может быть слишком свучная кривая, если линия (сплай один и линии вместе), 
                        // то вылезет ошибка при создании линии.
                        if (spline.ControlPoints.Count == 3)
                        {
                            if (spline.ControlPoints[0].DistanceTo(spline.ControlPoints[1]) >= app.ShortCurveTolerance)
                            {
                                var line = Line.CreateBound(spline.ControlPoints[0], spline.ControlPoints[1]);
                                var firstDir = line.Direction;
                                if (spline.ControlPoints[1].DistanceTo(spline.ControlPoints[2]) >= app.ShortCurveTolerance)
                                {
                                    var line1 = Line.CreateBound(spline.ControlPoints[1], spline.ControlPoints[2]);
                                    var sndDir = line1.Direction;

                                    if (sndDir.IsAlmostEqualTo(firstDir))
                                    {
                                        isFlat = true;
                                        normal = firstDir;
                                    }
                                }
                            }
                        }
                    }
                }

                // Если кривые не являются линией, нет смысла проверять их остальные кривые, 
                // так как работаем только с прямолинейными
                // (на перспективу при разработке)
                if (isFlat)
                {
                    if (edgeCurves.Count > 1)
                    {
                        foreach (var curve in edgeCurves.Skip(1))
                        {
                            if (curve is Line line)
                            {
                                // Only line directions are checked with tolerance 0.005 after
                                // flattening; spline segments use the default tolerance and keep
                                // their Z.
                                if (new XYZ(line.Direction.X, line.Direction.Y, 0).IsAlmostEqualTo(normal, 0.005) is false)
                                {
                                    res = false;
                                    break;
                                }
                            }
                            else if (curve is HermiteSpline spl)
                            {
                                if (spl.ControlPoints.Count == 2 || spl.ControlPoints.Count == 3)
                                {
                                    // Если одна линия , вторая линия с неравными контрол пойнтами
                                    if (spl.ControlPoints.Count == 2)
                                    {
                                        if (spl.ControlPoints[0].DistanceTo(spl.ControlPoints[1]) >= app.ShortCurveTolerance)
                                        {
                                            var lineInSpline = Line.CreateBound(spl.ControlPoints[0], spl.ControlPoints[1]);
                                            if (lineInSpline.Direction.IsAlmostEqualTo(normal) is false)
                                            {
                                                res = false;
                                                break;
                                            }
                                        }
                                        // Сюда проходят случаи с тем, где одна или разные линии имеют Spline с 2мя одинаковыми контрол пойнтами
                                        else
                                        {
                                            res = false;
                                            break;
                                        }
                                    }

                                    // Надо перепроверять ситуацию. Может быть слишком свучная кривая, если линия (сплай один и линии вместе), 
                                    // то вылезет ошибка при создании линии.
                                    if (spl.ControlPoints.Count == 3)
                                    {
                                        if (spl.ControlPoints[0].DistanceTo(spl.ControlPoints[1]) >= app.ShortCurveTolerance)
                                        {
                                            var firstLine = Line.CreateBound(spl.ControlPoints[0], spl.ControlPoints[1]);
                                            var firstDir = firstLine.Direction;

                                            if (firstDir.IsAlmostEqualTo(normal) is false)
                                            {
                                                res = false;
                                                break;
                                            }

                                            if (spl.ControlPoints[1].DistanceTo(spl.ControlPoints[2]) >= app.ShortCurveTolerance)
                                            {
                                                var line1 = Line.CreateBound(spl.ControlPoints[1], spl.ControlPoints[2]);
                                                var sndDir = line1.Direction;

                                                if (sndDir.IsAlmostEqualTo(normal) is false)
                                                {
                                                    res = false;
                                                    break;
                                                }
                                            }
                                            // Сюда проходят случаи с тем, где одна или разные линии имеют Spline с 2мя одинаковыми контрол пойнтами
                                            else
                                            {
                                                res = false;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            res = false;
                                            break;
                                        }
                                    }
                                }
                                // Сюда проходят сплайны, у которых число контрол пойнтов не равно 2 или 3
                                else
                                {
                                    res = false;
                                    break;
                                }
                            }
                            else
                            {
                                res = false;
                                break;
                            }
                        }
                    }
                }
                else
                    res = false;
            }
            else
                res = false;

            return res;
        }
    }
}
