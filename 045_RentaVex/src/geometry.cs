/*
 * Flattens a chain of Revit points into 2D XY points and fits circles through three of them.
 * Points drops a repeated closing point when the first and last coincide in X and Y, and for such
 * a closed chain Get wraps any index around. Circle computes the circle through three XY points.
 * It exposes its centre, its radius and an OK flag, and offers tests against thresholds from Nums
 * and Opt: a point's distance to the circle, the angle at the middle point, and how closely each
 * chord follows its arc.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace RentaVex
{
    internal class Points
    {
        //массив с точками от других элементов
        List<XY> points = new List<XY>();

        //простой флаг
        public bool isClose;

        //размер массива
        public int Count;

        /// <summary>
        /// An empty list makes First throw. For a closed chain the last point is left out, so 5
        /// points with last equal to first give Count 4.
        /// </summary>
        public Points(List<XYZ> originPoints)
        {
            isClose = isEqual(
                originPoints.First(),
                originPoints.Last());

            Count = isClose
                ? originPoints.Count - 1
                : originPoints.Count;

            for (int i = 0; i < Count; i++)
            {
                // Z is discarded and each point keeps its original position as true_index.
                points.Add(
                    new XY(originPoints[i].X, originPoints[i].Y, i));
            }
        }

        public XY Get(int index)
        {
            if (isClose)
            {
                // C# remainder keeps the sign of the index, so with Count 4, index -1 gives -1 and
                // is shifted to 3, and index 5 gives 1.
                int _i = index % Count;

                bool _negative = _i < 0;

                if (_negative) _i += Count;

                return points[_i];
            }
            else
            {
                try
                {
                    // An out-of-range index is rethrown as a plain Exception with the chain
                    // message.
                    return points[index];
                }
                catch
                {
                    throw new Exception("требуемая точка в цепочке отсутствует");
                }
            }
        }

        /// <summary>
        /// Only X and Y are compared, each separately within Nums.psm.
        /// </summary>
        bool isEqual(XYZ A, XYZ B)
        {
            if (Math.Abs(A.X - B.X) > Nums.psm) return false;

            if (Math.Abs(A.Y - B.Y) > Nums.psm) return false;

            return true;
        }
    }

    internal class XY
    {
        public XYZ XYZ;

        //свойство для откладывания реального индекса в случае, если
        //Points.isClose == false, иначе он равен Points.Get(n)
        //в противном случае не несет никакой смысленой информации
        public int true_index;

        public double X;

        public double Y;

        public XY(double X, double Y, int true_index)
        {
            this.true_index = true_index;

            this.X = X;

            this.Y = Y;

            this.XYZ = new XYZ(X, Y, 0);
        }

        public override string ToString()
        {
            string result = $"X: {X}, Y: {Y}, i: {true_index}";

            return result;
        }
    }

    //класс с самим кругом
    internal class Circle
    {
        XY A;

        XY B;

        XY C;

        public bool isPointInCircle(XY point, double maxDeviation_ft)
        {
            double deviation = DeviationFromCircle(point);

            if (Math.Abs(deviation) < maxDeviation_ft)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Signed distance: positive outside the circle and negative inside, so centre (0,0), R 5
        /// and point (6,8) give 10 - 5 = 5.
        /// </summary>
        public double DeviationFromCircle(XY point)
        {
            double result =

                Math.Sqrt(

                    Math.Pow((point.X - X), 2) + Math.Pow((point.Y - Y), 2))

                - R;

            return result;
        }

        //сравнивает звено ломанной с дугой
        public bool NewCircleChordCheck()
        {
            if (CosB(A, B, C) > Opt.cosB) return false;

            if (ChordToArcRatio(A, B) < Opt.chordMagicTreshold) return false;

            if (ChordToArcRatio(B, C) < Opt.chordMagicTreshold) return false;

            return true;
        }

        /// <summary>
        /// Set only when the points are not collinear and R does not exceed Nums.maxRadius.
        /// </summary>
        public bool OK = false;

        public bool LastChordCheck()
        {
            try
            {
                if (ChordToArcRatio(B, C) < Opt.chordMagicTreshold) return false;

                return true;
            }
            catch
            {
                // Any exception, such as unset points, counts as passing.
                return true;
            }
        }

        double ChordToArcRatio(XY p0, XY p1)
        {
            var delta = Math.Sqrt(
                Math.Pow((p0.X - p1.X), 2) + Math.Pow((p0.Y - p1.Y), 2));

            // The central angle is 2·asin(chord/2R), so R 1 and chord √2 give π/2, an arc of 1.571
            // and a ratio of 0.900. Short chords approach 1.
            var arc_angle = Math.Asin(delta / (R * 2)) * 2;

            var arc_length = arc_angle * R;

            var result = delta / arc_length;

            return result;
        }

        double CosB(XY A, XY B, XY C)
        {
            // Cosine of the angle between BA and BC, which is -1 when A, B and C lie on a straight
            // line. If A or C equals B, the denominator is zero.
            var result =
                ( (A.X - B.X) * (C.X - B.X) + (A.Y - B.Y) * (C.Y - B.Y) )
                /
                (Math.Sqrt(
                    (Math.Pow(A.X - B.X, 2) + Math.Pow(A.Y - B.Y, 2))
                    *
                    (Math.Pow(C.X - B.X, 2) + Math.Pow(C.Y - B.Y, 2))));

            return result;
        }

        public double X { get; }

        public double Y { get; }

        public double R { get; }

        public Circle(XY p0, XY p1, XY p2)
        {
            // The centre solves the two perpendicular-bisector equations by Cramer's rule. The
            // vectors p0→p1 and p0→p2 form the coefficients, and p and r are the right-hand sides.
            var a = p1.X - p0.X;

            var e = p1.Y - p0.Y;

            var f = p2.X - p0.X;

            var i = p2.Y - p0.Y;

            var p = a * (p0.X + p1.X) + e * (p0.Y + p1.Y);

            var r = f * (p0.X + p2.X) + i * (p0.Y + p2.Y);

            var delta = Nums.two * (a * (p2.Y - p1.Y) - e * (p2.X - p1.X));

            // Collinear points leave X, Y and R at zero, A, B and C unset, and OK false.
            if (delta == 0) return;

            X = ((i * p) - (e * r)) / delta;

            Y = ((a * r) - (f * p)) / delta;

            R = Math.Sqrt(Math.Pow((p0.X - X), 2) + Math.Pow((p0.Y - Y), 2));

            A = p0; B = p1; C = p2;

            if (R > Nums.maxRadius) return;

            OK = true;
        }
    }
}
