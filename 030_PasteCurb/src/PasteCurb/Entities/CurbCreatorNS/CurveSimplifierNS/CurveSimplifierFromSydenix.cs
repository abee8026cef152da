/*
 * Turns an ordered list of points into Revit curves, either by fitting them with the RentaVex
 * library or by joining consecutive points with straight lines. Simplify stores the document and
 * then picks a branch by mode, and each branch records its mode in CurrentState. The RentaVex
 * branch replaces a lone full circle with two half arcs. On any exception it falls back to lines,
 * so CurrentState reads Line after a fallback. The other helpers write points to a text file or
 * into the model.
 */
namespace PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using RentaVex;
    using Common.DTOClasses;
    using Common.Enumerations;
    using Autodesk.Revit.DB;
    using JetBrains.Annotations;
    using Utils.GeomUtilsNS;

    /// <summary>
    ///     Обволакивающий класс вокруг класса RentaVex.RentaVex
    /// </summary>
    public class CurveSimplifierFromSydenix : ICurveSimplifier
    {
        /// <summary>
        /// Set on every Simplify call, and only BuildLines reads it.
        /// </summary>
        private Document myDoc;

        public CurveSimplifierFromSydenix()
        {
        }

        public IList<Curve> Simplify([NotNull] IList<XYZ> points, SimplifyType simplifyType, [NotNull] Document doc)
        {
            myDoc = doc;
            // Any other SimplifyType value throws ArgumentOutOfRangeException instead of returning
            // an empty list.
            switch(simplifyType)
            {
                case SimplifyType.RentaVex:
                    return CreateRentaVex(points);
                case SimplifyType.Line:
                    return CreateLines(points);
                default:
                    throw new ArgumentOutOfRangeException(nameof(simplifyType), simplifyType, null);
            }
        }

        private IList<Curve> CreateLines(IList<XYZ> lst)
        {
            CurrentState.SimplifyType = SimplifyType.Line;
            return ConnectPointsByLines(lst);
        }

        private IList<Curve> CreateRentaVex(IList<XYZ> lst)
        {
            try
            {
                CurrentState.SimplifyType = SimplifyType.RentaVex;
                // One millimetre expressed in feet (1 / 304.8 ≈ 0.00328), passed to RentaVex along
                // with 12.
                const double maxAllowedFeet = 1.0 / 304.8;
                // The points are copied into a new List before fitting, and the fitted loop is
                // flattened into a list for CreateArc.
                var cl = new RentaVex.RentaVex(maxAllowedFeet, 12).
                    ToCurveLoop(lst.ToList(), false);
                return CreateArc(cl.ToList());
            }
            catch(Exception)
            {
                // Any failure in the arc fit falls back to plain lines, so RentaVex mode still
                // returns a contour instead of throwing.
                return CreateLines(lst);
            }
        }

        private IList<Curve> ConnectPointsByLines(IList<XYZ> points)
        {
            var lstLine = new List<Curve>();
            // N points give N-1 lines, so 4 points give 3 lines. The last point is not joined back
            // to the first, and 0 or 1 point gives an empty list. Two consecutive points closer
            // than Revit's short-curve tolerance make Line.CreateBound throw.
            for(int i = 0; i < points.Count - 1; i++)
            {
                XYZ ptA = points[i];
                XYZ ptB = points[i + 1];
                var line = Line.CreateBound(ptA, ptB);
                lstLine.Add(line);
            }

            return lstLine;
        }

        private XYZ FindDirectionToTheSecondPoint(int i, IList<XYZ> loop)
        {
            XYZ startPoint = loop[i];
            // Scans forward from i+1 and returns the first point farther than 0.004 from loop[i].
            // It returns the point itself, not a vector, or null when every later point lies
            // within that distance.
            for(int j = i + 1; j < loop.Count; j++)
            {
                XYZ p = loop[j];
                bool hasDifferentPoints = startPoint.DistanceTo(p) > 0.004;
                if(hasDifferentPoints)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        ///     Файл с точками, что будут использоваться для создания нового контура в SketchUp
        /// </summary>
        private void WriteToFileForTestInSketchUp(IList<XYZ> lst)
        {
            // Writes to 0.txt next to the executing assembly, and the false argument to
            // StreamWriter overwrites any earlier file.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "0.txt");
            var sw = new StreamWriter(path, false);
            try
            {
                foreach(XYZ p in lst)
                {
                    // One point per line, as X Y Z separated by spaces, each with eight decimals.
                    sw.WriteLine(p.X.ToString("F8") + " " + p.Y.ToString("F8") + " " + p.Z.ToString("F8"));
                }
            }
            finally
            {
                sw.Dispose();
            }
        }

        /// <summary>
        ///     Если контур состоит из одной полной окружности, то метод заменит её двумя полуокружностями
        /// </summary>
        private IList<Curve> CreateArc(IList<Curve> curves)
        {
            // Only a result of exactly one unbound arc, that is a full circle, is split. Any other
            // result, including several arcs, passes through unchanged.
            if(curves.Count == 1 && curves[0] is Arc arc && !arc.IsBound)
            {
                return CreateArc(arc);
            }

            return curves;
        }

        private IList<Curve> CreateArc(Arc arc)
        {
            var center = arc.Center;
            double radius = arc.Radius;

            // Both halves lie in the XY plane around the original center with the same radius,
            // running from angle 0 to π and from π to 2π. They meet at the center plus and minus
            // the radius along X and close the circle.
            var list = new List<Curve>
            {
                Arc.Create(center, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY),
                Arc.Create(center, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY),
            };
            return list;
        }

        private void BuildLines(IList<XYZ> ps)
        {
            // Each point becomes a DirectShape inside this method's own transaction. If an
            // exception stops it before Commit, disposing the started transaction rolls the shapes
            // back.
            var tran = new Transaction(myDoc);
            try
            {
                tran.Start("BuildLines");
                foreach(XYZ p in ps)
                {
                    GeomUtils.CreateDirectShape(myDoc, Point.Create(p));
                }

                tran.Commit();
            }
            finally
            {
                tran.Dispose();
            }
        }
    }
}
