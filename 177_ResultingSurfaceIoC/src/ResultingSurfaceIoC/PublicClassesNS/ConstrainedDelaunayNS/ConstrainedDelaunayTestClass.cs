using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using JetBrains.Annotations;
using MeshProcessing.CGAL;
using CGALDotNetGeometry.Numerics;
using CGALDotNetGeometry.Shapes;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using EnvPoint = ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils.EnvPoint;
#if Debug2020 || Debug2021 || Release2020 || Release2021
namespace ResultingSurfaceIoC.PublicClassesNS.ConstrainedDelaunayNS
{
    public class ConstrainedDelaunayTestClass
    {
        Document _doc;
        private readonly IPartitioner _partitioner;
        IList<IList<Triangle2d>> GetTrianglesCGALv3(Document document1, IList<ContourForTriangulation> allContours)
        {
            var triangles = new IList<Triangle2d>[allContours.Count];

            for (var zInd = 0; zInd < allContours.Count; zInd++)
            {
                var contourForTri = allContours[zInd];
                triangles[zInd] = GetTrianglesCGALv3(document1, contourForTri);
            }
            return triangles;
        }

        IList<Triangle2d> GetTrianglesCGALv3(Document document1, ContourForTriangulation contherForTri)
        {
            _doc = document1;
            var linesForLevel = contherForTri.MainContour.Concat(contherForTri.OpeningContours).ToList();

            var points = GetCgalPoints(linesForLevel);

            ConstrainedDelaunayTriangulation cTriangulation = new ConstrainedDelaunayTriangulation(points);

            // Отдельно вставляем сплиты
            cTriangulation.InsertSplitLines(linesForLevel);

            var cTriangles = new List<Triangle2d>();

            return cTriangles;
        }



        #region Cgal Util

        [NotNull]
        private IList<Point3d> GetCgalPoints([NotNull] IList<Line> lines)
        {
            IList<EnvPoint> points = lines
                .SelectMany(line => line.GetEndPoints())
                .Select(x => new EnvPoint(x.X,x.Y,x.Z))
                .ToList();
            return new PointProximityIndex()
                .FindPointsWithin(points, 0.0032808398950131233, true)
                .Select(point => ToPointCg(point))
                .ToList();
        }
        [NotNull]
        private IList<Triangle2d> GetTriangles(
            IList<Triangle2d> trianglesIn,
            [NotNull] IList<Line> mainContour,
            [NotNull] IList<Line> openingContours
        )
        {
            List<SurfaceLoop> mainLoops = new GeometryHelpers()
                .ChainCurves(mainContour.Cast<Curve>().ToList())
                .Select(ToSurfaceLoop)
                .ToList();
            List<SurfaceLoop> openingLoops = new GeometryHelpers()
                .ChainCurves(openingContours.Cast<Curve>().ToList())
                .Select(ToSurfaceLoop)
                .ToList();

            IList<Triangle2d> list = trianglesIn
                .Where(t2D => IsTriangleInside(t2D, mainLoops, openingLoops))
                .ToList();
            return list;
        }

        private bool IsTriangleInside(Triangle2d triangle, List<SurfaceLoop> mainLoops, List<SurfaceLoop> openingLoops)
        {
            var p = ToEnvPoint(triangle.Center);
            return mainLoops.Any(
                contour => contour.IsPointContaining(p)
                           && !openingLoops.Any(opening => opening.IsPointContaining(p))
            );
        }

        private SurfaceLoop ToSurfaceLoop(IList<Curve> curves) => new SurfaceLoop(_doc, curves.Select(curve => new EnvLine(curve)).Cast<IRevitLine>().ToList());

        private EnvPoint ToEnvPoint(Point2d point) => new EnvPoint(point.x, point.y, 0d);
        private Point3d ToPointCg(EnvPoint point) => new Point3d(point.X, point.Y, point.Z);
        #endregion

    }

    public class ContourForTriangulation
    {
        public ContourForTriangulation(IList<Line> mainContour, IList<Line> openingContours)
        {
            MainContour = mainContour;
            OpeningContours = openingContours;
        }

        public IList<Line> MainContour { get; }

        public IList<Line> OpeningContours { get; }
    }
}
#endif
