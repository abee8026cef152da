using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RentaVex
{
    /// <summary>
    /// RentaVex algorithm. This algorithm was developed to fix badly imported DXF with Polylines and Arcs, connecting
    /// this of Lines to into one Arc. Also could be used as a fixer of detail geometry. 
    /// </summary>
    public class RentaVex
    {
        public RentaVex(double maxDeviation_ft = 0.03937008, int numberOfSides = 15)
        {
            if (numberOfSides < 1)
                numberOfSides = 1;

            // These are static, so every new instance overwrites the settings of all earlier ones.
            Opt.maxDeviation_ft = maxDeviation_ft;
            Opt.cosB = Math.Cos(2.0 / numberOfSides);
            Opt.chordMagicTreshold = numberOfSides * Math.Sin(2.0 * (2.0 / numberOfSides)) / 2;
        }
        /// <summary>
        /// realisation of my algorithm to remove apex curves from curveloop 
        /// </summary>
        List<XYZ> FilterRefPoints(List<XYZ> originPoints, double filterDeviation = 0.0001d)
        {
            var points = new Points(originPoints);
            string result_toLine = "";
            List<int> result = new List<int>();
            // Returns false once the walk wraps back to the first kept point; a closed contour
            // appends it again so the list ends where it starts.
            bool TryKeepPoint(int i)
            {
                // если точка совпадает с первой сохранённой, контур пройден полностью
                if (result.Count != 0 && result[0] == points.Get(i).true_index)
                {
                    if (points.isClose)
                    {
                        result.Add(i); // замыкаем контур
                        result_toLine += i.ToString() + ",";
                    }
                    return false;
                }
                else
                {
                    result.Add(i); // записываем точку в итоговый список
                    result_toLine += i.ToString() + ",";
                }
                return true;
            }

            // у незамкнутого контура первая точка сохраняется всегда
            if (!points.isClose)
                TryKeepPoint(0);

            int i_start = 0;
            int i_mid = 1;
            int i_end = 2;
            // Upper bound on iterations so the walk ends even if the wrap-around is never
            // detected.
            int stepsLeft = 100000;
            while (--stepsLeft > 0)
            {
                XY B;
                try
                {
                    // Reading past the end of an open contour throws, and that is the normal exit
                    // of the loop.
                    B = points.Get(i_end);
                }
                catch
                {
                    // дошли до конца незамкнутого контура, сохраняем последнюю точку
                    TryKeepPoint(i_mid);
                    break;
                }
                XY A = points.Get(i_start);
                XY C = points.Get(i_mid);

                double d = Math.Sqrt(Math.Pow(A.X - B.X, 2) + Math.Pow(A.Y - B.Y, 2)); // distance between points
                double S = (B.X - A.X) * (C.Y - A.Y) - (B.Y - A.Y) * (C.X - A.X); // triangle area

                // Perpendicular distance of the middle point from chord A–B, since S is twice the
                // triangle area; e.g. A(0,0), B(2,0), C(1,0.5) gives S=1, d=2, h=0.5.
                double h = S / d;

                // точки, лежащие на линейном участке, не сохраняем
                if (Math.Abs(h) > filterDeviation)
                {
                    if (!TryKeepPoint(i_mid)) break;
                }

                // The window slides by one whether or not the middle point was kept, so each point
                // is only tested against its immediate neighbours.
                i_start++;
                i_mid++;
                i_end++;
            }

            List<XYZ> refPoints = new List<XYZ>();
            result.ForEach(p => refPoints.Add(points.Get(p).XYZ));
            return refPoints;
        }

        /// <summary>
        /// The curve loop through the reference points of the polyline: the points on straight runs
        /// are dropped and each run between kept points becomes a line. The flag asks for the points
        /// to be taken as they are, without that filtering.
        /// </summary>
        public CurveLoop ToCurveLoop(List<XYZ> originPoints, bool isKeepAllPoints)
        {
            List<XYZ> refPoints = isKeepAllPoints ? originPoints : FilterRefPoints(originPoints);
            var points = new Points(refPoints);
            var builder = new CurveBuilder { result = new CurveLoop() };
            for (int i = 0; i + 1 < refPoints.Count; i++)
                builder.AddCurve(points.Get(i), points.Get(i + 1));
            return builder.result;
        }

        private sealed class CurveBuilder
        {
            public CurveLoop result;

            internal void AddCurve(XY A, XY B, XY C = null)
            {
                if (C != null)
                {
                    Arc arc = null;
                    // If arc creation throws, the span is dropped silently and the loop gets
                    // nothing for it.
                    try
                    {
                        arc = Arc.Create(A.XYZ, C.XYZ, B.XYZ);
                        result.Append(arc);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Line line = null;
                    try
                    {
                        line = Line.CreateBound(A.XYZ, B.XYZ);
                        result.Append(line);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private sealed class FigureAppender
        {
            public int lastIndex;
            public Points points;
            public CurveBuilder Builder;

            internal void AppendFigure(Figure fig)
            {
                // соединяем отрезками точки между предыдущей фигурой и текущей
                if (lastIndex != fig.indexes[0])
                {
                    // Bridges the gap with one straight segment per consecutive pair of points.
                    while (lastIndex < fig.indexes[0])
                    {
                        try
                        {
                            Builder.AddCurve(points.Get(lastIndex), points.Get(++lastIndex));
                        }
                        catch
                        {
                            // Stops bridging as soon as a point can no longer be read.
                            break;
                        }
                    }
                }

                if (fig.type == ResourceStringTable.GetString(34589))
                {
                    Builder.AddCurve(points.Get(fig.indexes[0]), points.Get(fig.midPoint), points.Get(fig.indexes.Last()));
                    // The next figure's bridging starts from the end of this arc.
                    lastIndex = fig.indexes.Last();
                    return;
                }

                if (fig.type == ResourceStringTable.GetString(34613))
                {
                    Builder.AddCurve(points.Get(fig.indexes[0]), points.Get(fig.indexes.Last()));
                    lastIndex = fig.indexes.Last();
                }
            }
        }
    }
}
