/*
 * Estimates heights of points over a surface sampled from one or more Revit meshes. Constructors
 * only fill a shared set of fields, and CalculateExtrapolatedPoints does all the work. It gathers
 * mesh vertices, optionally tops them up with random mesh points, and converts them to numeric
 * coordinates. It then chooses the query points, either given check points or points laid along
 * boundary curve loops. Finally it runs the chosen method from the Extrapolations class on those
 * points and returns the result after ConvertCoordinates.UniqueElem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Extrapolator.Calc;

namespace Extrapolator
{
    /// <summary>
    /// Holds the source meshes, the target outline or points, and tuning values until
    /// CalculateExtrapolatedPoints is called. Constructors that are not given a value use these
    /// defaults: linePoints 5, pointsDensity 0, extremums 0 and method SimpleExtender.
    /// </summary>
    public class ExtrapolateSurface
    {
        /// <summary>
        /// Single source mesh. It is used only when meshList is empty at calculation time; the
        /// list-based constructors set it to null.
        /// </summary>
        private Mesh mesh;
        /// <summary>
        /// Source meshes whose vertices are pooled. The list passed by the caller is kept by
        /// reference, not copied.
        /// </summary>
        private List<Mesh> meshList;
        /// <summary>
        /// Single outline. It is read only when there are no check points and boundaries is empty.
        /// </summary>
        private CurveLoop boundary;
        /// <summary>
        /// Several outlines whose generated points are concatenated. When non-empty, they take
        /// precedence over boundary.
        /// </summary>
        private List<CurveLoop> boundaries;
        private int extremums;
        /// <summary>
        /// Minimum total number of sample points. Zero or a value not above the vertex count turns
        /// off random top-up.
        /// </summary>
        private int pointsDensity;
        /// <summary>
        /// Passed to ConvertCoordinates.ConvertCurveLoopToPoints for every outline when query
        /// points are generated.
        /// </summary>
        private int linePoints;
        private ExtrapolationMethod method;
        /// <summary>
        /// Set only by the check-point constructor; every other constructor leaves it null. When
        /// non-empty, these points replace any boundary-derived query points.
        /// </summary>
        private readonly List<XYZ> _lineCoords;

        /// <summary>
        /// Single-mesh overloads create an empty meshList, so the calculation later falls back to
        /// the single mesh.
        /// </summary>
        public ExtrapolateSurface(Mesh mesh, CurveLoop boundary)
        {
            this.mesh = mesh;
            this.boundary = boundary;
            extremums = 0;
            meshList = new List<Mesh>();
            boundaries = new List<CurveLoop>();
            pointsDensity = 0;
            linePoints = 5;
            method = ExtrapolationMethod.SimpleExtender;
        }

        public ExtrapolateSurface(Mesh mesh, List<CurveLoop> boundaries)
        {
            this.mesh = mesh;
            boundary = null;
            this.boundaries = boundaries;
            extremums = 0;
            pointsDensity = 0;
            linePoints = 5;
            method = ExtrapolationMethod.SimpleExtender;
            meshList = new List<Mesh>();
        }

        /// <summary>
        /// Stores both caller lists as given and leaves mesh null, so the calculation relies
        /// entirely on meshList.
        /// </summary>
        public ExtrapolateSurface(List<Mesh> meshList, List<CurveLoop> boundaries)
        {
            mesh = null;
            boundary = null;
            method = ExtrapolationMethod.SimpleExtender;
            linePoints = 5;
            pointsDensity = 0;
            extremums = 0;
            this.meshList = meshList;
            this.boundaries = boundaries;
        }

        /// <summary>
        /// The check-point overload leaves boundaries empty, and checkPoints become the query
        /// points unchanged.
        /// </summary>
        public ExtrapolateSurface(List<Mesh> meshList, List<XYZ> checkPoints)
        {
            mesh = null;
            boundary = null;
            pointsDensity = 0;
            extremums = 0;
            _lineCoords = checkPoints;
            boundaries = new List<CurveLoop>();
            linePoints = 5;
            this.meshList = meshList;
            method = ExtrapolationMethod.SimpleExtender;
        }

        public ExtrapolateSurface(Mesh mesh, CurveLoop boundary, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            this.boundary = boundary;
            extremums = 0;
            boundaries = new List<CurveLoop>();
            pointsDensity = 0;
            linePoints = 5;
            this.method = method;
            meshList = new List<Mesh>();
        }

        public ExtrapolateSurface(Mesh mesh, List<CurveLoop> boundaries, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            boundary = null;
            this.boundaries = boundaries;
            extremums = 0;
            pointsDensity = 0;
            linePoints = 5;
            meshList = new List<Mesh>();
            this.method = method;
        }

        public ExtrapolateSurface(List<Mesh> meshList, List<CurveLoop> boundaries, ExtrapolationMethod method)
        {
            mesh = null;
            boundary = null;
            linePoints = 5;
            this.boundaries = boundaries;
            pointsDensity = 0;
            extremums = 0;
            this.method = method;
            this.meshList = meshList;
        }

        /// <summary>
        /// These overloads also set the random top-up target and the number of points per outline.
        /// </summary>
        public ExtrapolateSurface(Mesh mesh, CurveLoop boundary, int pointsDensity, int linePoints)
        {
            this.mesh = mesh;
            this.boundary = boundary;
            this.pointsDensity = pointsDensity;
            this.linePoints = linePoints;
            meshList = new List<Mesh>();
            boundaries = new List<CurveLoop>();
            extremums = 0;
            method = ExtrapolationMethod.SimpleExtender;
        }

        public ExtrapolateSurface(Mesh mesh, List<CurveLoop> boundaries, int pointsDensity, int linePoints)
        {
            this.mesh = mesh;
            boundary = null;
            this.boundaries = boundaries;
            meshList = new List<Mesh>();
            extremums = 0;
            this.pointsDensity = pointsDensity;
            this.linePoints = linePoints;
            method = ExtrapolationMethod.SimpleExtender;
        }

        public ExtrapolateSurface(List<Mesh> meshList, List<CurveLoop> boundaries, int pointsDensity, int linePoints)
        {
            mesh = null;
            boundary = null;
            extremums = 0;
            this.boundaries = boundaries;
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.meshList = meshList;
            method = ExtrapolationMethod.SimpleExtender;
        }

        public ExtrapolateSurface(Mesh mesh, CurveLoop boundary, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            extremums = 0;
            this.boundary = boundary;
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.method = method;
            boundaries = new List<CurveLoop>();
            meshList = new List<Mesh>();
        }

        public ExtrapolateSurface(Mesh mesh, List<CurveLoop> boundaries, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            this.boundary = null;
            this.boundaries = boundaries;
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.method = method;
            extremums = 0;
            meshList = new List<Mesh>();
        }

        public ExtrapolateSurface(List<Mesh> meshList, List<CurveLoop> boundaries, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            mesh = null;
            boundary = null;
            this.linePoints = linePoints;
            this.boundaries = boundaries;
            this.pointsDensity = pointsDensity;
            extremums = 0;
            this.method = method;
            this.meshList = meshList;
        }

        /// <summary>
        /// The six-argument overloads also store extremums alongside the other settings.
        /// </summary>
        public ExtrapolateSurface(Mesh mesh, CurveLoop boundary, int extremums, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            this.boundary = boundary;
            this.boundaries = new List<CurveLoop>();
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.method = method;
            meshList = new List<Mesh>();
            this.extremums = extremums;
        }

        public ExtrapolateSurface(Mesh mesh, List<CurveLoop> boundaries, int extremums, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            this.mesh = mesh;
            this.boundary = null;
            this.boundaries = boundaries;
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.method = method;
            meshList = new List<Mesh>();
            this.extremums = extremums;
        }

        public ExtrapolateSurface(List<Mesh> meshList, List<CurveLoop> boundaries, int extremums, int pointsDensity, int linePoints, ExtrapolationMethod method)
        {
            mesh = null;
            boundary = null;
            this.boundaries = boundaries;
            this.linePoints = linePoints;
            this.pointsDensity = pointsDensity;
            this.method = method;
            this.meshList = meshList;
            this.extremums = extremums;
        }

        /// <summary>
        /// Returns one estimated point per query point, except with SimpleExtender, which returns
        /// whatever list Extrapolations.SimpleExtendExtrapolation builds. Data flows from meshes to
        /// a pooled vertex list, then to numeric coords. Query points come from check points,
        /// boundaries or boundary. The chosen method then estimates Z, keeping each query point's X
        /// and Y.
        /// </summary>
        public List<XYZ> CalculateExtrapolatedPoints()
        {
            var result = new List<XYZ>();

            // Если нет дополнительных сеток, то создаем список только из текущей сетки
            var verticesList = new List<XYZ>();
            // Adding the single mesh mutates meshList, so later calls see it already present and
            // do not add it again.
            if (meshList.Count == 0)
            {
                meshList.Add(mesh);
                verticesList = new List<XYZ>();
            }

            // Объединяем вершины всех сеток в один список
            foreach (var m in meshList)
            {
                // Vertices are copied into a new list before appending, so verticesList owns its
                // own elements.
                verticesList.AddRange(new List<XYZ>(m.Vertices));
            }

            // Если указана плотность точек, то увеличиваем количество вершин до нужного уровня
            if (pointsDensity > 0 && verticesList.Count < pointsDensity)
            {
                // Example: pointsDensity 100 and 37 pooled vertices give remainingPoints 63. With
                // 2 meshes each gets 63 / 2 = 31 random points, so 62 are added and the total is
                // 99. Integer division can leave the count short of the target.
                var remainingPoints = pointsDensity - verticesList.Count;
                if (meshList.Count == 0)
                    verticesList.AddRange(ConvertCoordinates.GetRandomPointsOfMesh(mesh, remainingPoints));
                else
                    foreach (var m in meshList)
                    {
                        var numberPoints = remainingPoints / meshList.Count;
                        verticesList.AddRange(ConvertCoordinates.GetRandomPointsOfMesh(m, numberPoints));
                    }
            }

            // Конвертируем вершины в массив double для рассчетов на их основе
            var coords = ConvertCoordinates.convertXYZToDouble(verticesList);

            var allPoints = new List<XYZ>();

            // Query-point priority runs from non-empty check points, to non-empty boundaries, to
            // the single boundary. When check points are used, allPoints is the same list object
            // as _lineCoords.
            if (_lineCoords != null && _lineCoords.Any())
                allPoints = _lineCoords;
            // Если границы не указаны, то создаем одну границу из текущего CurveLoop
            else if (boundaries.Count == 0)
                allPoints = ConvertCoordinates.ConvertCurveLoopToPoints(boundary, linePoints);
            // Иначе обкладыаем точками создаем на основе границ, указанных в boundaries
            else
                foreach (var crl in boundaries)
                    allPoints.AddRange(ConvertCoordinates.ConvertCurveLoopToPoints(crl, linePoints));

            switch (method)
            {
                // This is the only branch that hands over all query points in one call and takes
                // the returned XYZ list as the result.
                case ExtrapolationMethod.SimpleExtender:
                    // Обработка простым расширением поверхности
                    var points2d = ConvertCoordinates.convertXYZToDouble(allPoints);
                    result = Extrapolations.SimpleExtendExtrapolation(coords, points2d);
                    break;
                // From here on each branch evaluates one query point at a time against all sample
                // coords. It keeps the query X and Y and replaces Z with the estimate.
                case ExtrapolationMethod.Weight:
                    // Вычисление весовых коэффициентов для каждой точки на основе соседних точек и обработка согласно этим коэффициентам
                    foreach (var point1 in allPoints)
                    {
                        double extrapolatedZ = Extrapolations.surfaceWeightsInterpolation(coords, point1.X, point1.Y);
                        result.Add(new XYZ(point1.X, point1.Y, extrapolatedZ));
                    }
                    break;
                case ExtrapolationMethod.KrWeight:
                    // Обработка с помощью кригинга 2
                    foreach (var point1 in allPoints)
                    {
                        double extrapolatedZ;

                        extrapolatedZ = Extrapolations.KrigingInterpolation(coords, point1.X, point1.Y);
                        result.Add(new XYZ(point1.X, point1.Y, extrapolatedZ));
                    }
                    break;
                // Случай с IDW
                case ExtrapolationMethod.IDW:
                    foreach (var point in allPoints)
                    {
                        // The arguments 10 and 2 are fixed here and are not configurable through
                        // the constructors.
                        double extrapolatedZ = Extrapolations.KrigingIDW(coords, point.X, point.Y, 10, 2);
                        result.Add(new XYZ(point.X, point.Y, extrapolatedZ));
                    }
                    break;
                // Случай с полиномом Лагранжа
                case ExtrapolationMethod.Lagrange:
                    foreach (var point in allPoints)
                    {
                        // The argument 3 is fixed here for every query point.
                        double extrapolatedZ = Extrapolations.surfaceLagrangePolynomialInterpolation(coords, 3, point.X, point.Y);
                        result.Add(new XYZ(point.X, point.Y, extrapolatedZ));
                    }
                    break;
                // Случай с полиномом
                case ExtrapolationMethod.Polynomial:
                    foreach (var point in allPoints)
                    {
                        double extrapolatedZ = Extrapolations.surfacePolynomialInterpolation(coords, point.X, point.Y);
                        result.Add(new XYZ(point.X, point.Y, extrapolatedZ));
                    }
                    break;
                // Биллинейная экстраполяция             
                case ExtrapolationMethod.Bilinear:
                    foreach (var point in allPoints)
                    {
                        double extrapolatedZ = Extrapolations.surfaceBilinearExtrapolate(coords, point.X, point.Y);
                        result.Add(new XYZ(point.X, point.Y, extrapolatedZ));
                    }
                    break;
                case ExtrapolationMethod.Bicubic:
                    foreach (var point in allPoints)
                    {
                        double extrapolatedZ = Extrapolations.BicubicInterpolation(coords, point.X, point.Y);
                        result.Add(new XYZ(point.X, point.Y, extrapolatedZ));
                    }
                    break;
                // Any other method value leaves result empty, so an empty list goes on to
                // UniqueElem.
                default:
                    break;
            }

            
            // Every branch's output passes through UniqueElem with argument 6 before it is
            // returned to the caller.
            return ConvertCoordinates.UniqueElem(result, 6);
        }

        /// <summary>
        /// Selects the branch in CalculateExtrapolatedPoints. SimpleExtender is the default
        /// whenever a constructor takes no method argument.
        /// </summary>
        public enum ExtrapolationMethod
        {
            SimpleExtender,
            Weight,
            KrWeight,
            IDW,
            Lagrange,
            Polynomial,
            Bilinear,
            Bicubic,
        }
    }
}
