/*
 * Converts Revit point data between XYZ lists and n-by-3 double arrays, and samples points from
 * meshes and curve loops. The mesh and loop helpers collect candidate points and pass them through
 * UniqueElem, which hands them to RTreeXYZComparer to drop near-duplicates within
 * GeometryHelper.Tolerance in full 3D. GetPointsOnCurve either thins the curve's tessellation or
 * falls back to straight interpolation between the curve's endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Extrapolator;

namespace Extrapolator.Calc
{
    class ConvertCoordinates
    {
        /// <summary>
        /// Appends two lines to a fixed text file, a "BIM360" marker and then the given text, and
        /// returns the text unchanged so it can wrap an expression.
        /// </summary>
        private static string Save(string line)
        {
            using (System.IO.StreamWriter file = new System.IO.StreamWriter("c:\\temp\\test.txt", true, Encoding.Default))
            {
                file.WriteLine("BIM360");
                file.WriteLine(line);
            }
            return line;
        }

        /// <summary>
        /// Row i of the result holds X, Y and Z of the i-th point in columns 0 to 2; an empty list
        /// gives a 0-by-3 array.
        /// </summary>
        public static double[,] convertXYZToDouble(IList<XYZ> XYZCoordinates)
        {
            var countOfCoordinates = XYZCoordinates.Count;
            //Convert XYZ coordinated to array of doubles
            var doubleCoordinates = new double[countOfCoordinates, 3];
            for (var i = 0; i < countOfCoordinates; i += 1)
            {
                doubleCoordinates[i, 0] = XYZCoordinates[i].X;
                doubleCoordinates[i, 1] = XYZCoordinates[i].Y;
                doubleCoordinates[i, 2] = XYZCoordinates[i].Z;
            }

            return doubleCoordinates;
        }

        /// <summary>
        /// Inverse of convertXYZToDouble: reads only columns 0 to 2 of each row, so the array must
        /// have at least three columns.
        /// </summary>
        public static List<XYZ> convertDoubleToXYZ(double[,] doubleCoordinates)
        {
            List<XYZ> XYZCoordinates = new List<XYZ>();
            var countOfCoordinates = doubleCoordinates.GetLength(0);
            //Convert array of doubles coordinated to list of XYZ
            for (var i = 0; i < countOfCoordinates; i++)
            {
                XYZCoordinates.Add(new XYZ(doubleCoordinates[i, 0], doubleCoordinates[i, 1], doubleCoordinates[i, 2]));
            }
            return XYZCoordinates;
        }

        /// <summary>
        /// Each triangle gets n / NumTriangles points by integer division, so the total can fall
        /// short of n; for example n = 10 on 4 triangles gives 2 per triangle, 8 in all, and n
        /// below NumTriangles gives none. A mesh with no triangles makes the division throw.
        /// </summary>
        public static List<XYZ> GetRandomPointsOfMesh(Mesh mesh, int n)
        {
            var pointsByTriangle = n / mesh.NumTriangles;
            var XYZArr = new List<XYZ>();

            for (var i = 0; i < mesh.NumTriangles; i++)
            {
                var triangleVertices = new XYZ[3];
                var mTriangle = mesh.get_Triangle(i);
                triangleVertices[0] = mTriangle.get_Vertex(0);
                triangleVertices[1] = mTriangle.get_Vertex(1);
                triangleVertices[2] = mTriangle.get_Vertex(2);

                for (var j = 0; j < pointsByTriangle; j++)
                {
                    // Randomizer chooses each point on the triangle, so repeated calls give
                    // different sets.
                    var randomPoint = Randomizer.GetRandomPointOnMeshTriangle(mTriangle);
                    XYZArr.Add(randomPoint);
                }
            }

            return XYZArr;
        }

        /// <summary>
        /// Collects every triangle's three corners in the order 1, 2, 0; shared corners appear many
        /// times before de-duplication, which keeps the first copy seen.
        /// </summary>
        public static List<XYZ> GetUniqueVerticesFromMesh(Mesh mesh)
        {
            var XYZArr = new List<XYZ>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var mTriangle = mesh.get_Triangle(i);
                XYZArr.Add(mTriangle.get_Vertex(1));
                XYZArr.Add(mTriangle.get_Vertex(2));
                XYZArr.Add(mTriangle.get_Vertex(0));
            }

            return UniqueElem(XYZArr);
        }

        /// <summary>
        /// Samples every curve of the loop separately; curve ends shared by neighbouring curves are
        /// merged by UniqueElem.
        /// </summary>
        public static List<XYZ> ConvertCurveLoopToPoints(CurveLoop boundary, int pointsNumb)
        {
            var XYZArr = new List<XYZ>();
            foreach (var curve in boundary)
            {
                XYZArr.AddRange(GetPointsOnCurve(curve, pointsNumb));
            }
            return UniqueElem(XYZArr);
        }

        /// <summary>
        /// The accuracy argument is not read; closeness is a 3D distance below
        /// GeometryHelper.Tolerance, with the first point of each cluster kept and input order
        /// preserved.
        /// </summary>
        public static List<XYZ> UniqueElem(List<XYZ> points, int accuracy = 10)
        {
            return new RTreeXYZComparer().InitialiseAndDistinct(points, GeometryHelper.Tolerance, false).ToList();
        }

        public static List<XYZ> GetPointsOnCurve(Curve curve, int numSegments)
        {
            List<XYZ> tessellatedPoints = null;
            var curveStart = curve.GetEndPoint(0);
            var curveEnd = curve.GetEndPoint(1);
            var currentSegment = 0;

            var result = new List<XYZ>();

            var segmentLength = curve.ApproximateLength / numSegments;
            tessellatedPoints = new List<XYZ>();

            tessellatedPoints.AddRange(curve.Tessellate());

            // With enough tessellation points, every step-th point is kept by its 1-based
            // position. For example 10 points and numSegments 4 give step 2, keeping positions 2,
            // 4, 6, 8 and 10, which is five points, and the curve's first point is left out.
            if ((tessellatedPoints.Count >= numSegments))
            {
                var temp = new List<XYZ>();
                temp.AddRange(tessellatedPoints);
                var divisor = 1;

                var step = temp.Count / numSegments;
                foreach (var item in temp)
                {
                    if ((divisor % step == 0))
                    {
                        result.Add(item);
                    }

                    divisor += 1;
                }
            }

            else
            {
                // Otherwise numSegments + 1 points are spaced evenly on the straight chord from
                // start to end, not on the curve itself; numSegments 2 gives t = 0, 0.5 and 1.
                while (currentSegment <= numSegments)
                {
                    var t = currentSegment / (double)numSegments;
                    var point = curveStart + ( t * (curveEnd - curveStart));
                    result.Add(point);
                    currentSegment += 1;
                }
            }

            return result;
        }
    }
}
