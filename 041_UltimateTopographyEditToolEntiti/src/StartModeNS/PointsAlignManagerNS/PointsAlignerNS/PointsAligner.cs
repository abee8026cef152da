/*
 * Finds heights on a set of Revit faces by casting a vertical test line at each point's XY
 * position and taking the lowest Z where it hits a face. Each overload that receives faces first
 * stores their Z range, padded by a small margin, and builds an R-tree of them through the
 * rectangle creator. When the exact position misses, shifted positions around it are tried. The
 * topo-point overload writes the found heights back through the topo manager, while the other
 * overloads return them. Init keeps a tree and Z range so that Align(IList<XYZ>) can be called
 * without faces, and it must run before that overload.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS
{
    /// <summary>
    ///     Класс выравнивает точки по поверхностям (актуален только для точек с нулевой отметкой)
    /// </summary>
    class PointsAligner: IPointsAligner, IDisposable
    {
        readonly ITopoManager _topoManager;
        readonly IRectangleCreator _rectangleCreator;

        /// <summary>
        /// Built by Init, read by the single-argument Align and released by Dispose.
        /// </summary>
        RTree<Face> _fieldTree;

        /// <summary>
        /// XY shift directions. The zero vector comes first, so the unshifted point is tried before
        /// any shift. The diagonals are normalized so each shift is exactly the offset length.
        /// </summary>
        private IList<XYZ> _basises = new List<XYZ>
        {
            XYZ.Zero,               //без смещения
            XYZ.BasisX,             //вправо по X
            XYZ.BasisX.Negate(),    //влево по X
            XYZ.BasisY,             //вверх по Y
            XYZ.BasisY.Negate(),    //вниз по Y

            new XYZ(1, 1, 0).Normalize(),       //вправо-вверх
            new XYZ(-1, 1, 0).Normalize(),      //влево-вверх
            new XYZ(-1, -1, 0).Normalize(),     //влево-вниз
            new XYZ(1, -1, 0).Normalize()       //вправо-вниз

        };
        /// <summary>
        /// Shift lengths in feet, tried in list order, so 29 mm is tried before 10 mm. Each length
        /// is tried with all nine directions before the next, which gives at most 45 ray casts per
        /// point.
        /// </summary>
        private IList<double> _offsets = new List<double>
        {
            4.0.Mm2Feet(),
            14.0.Mm2Feet(),
            29.0.Mm2Feet(),
            10.0.Mm2Feet(),
            30.0.Mm2Feet()
        };
        /// <summary>
        /// Bottom and top of every test line. They are overwritten by each Align that takes faces
        /// and by Init.
        /// </summary>
        private double _minElevation;
        private double _maxElevation;
        /// <summary>
        /// Margin in feet that stretches the test line just past the lowest and highest faces, so
        /// faces lying exactly at the extremes are still crossed.
        /// </summary>
        private const double Offset = 0.001;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="topoManager"></param>
        /// <param name="rectangleCreator"></param>
        public PointsAligner(ITopoManager topoManager, IRectangleCreator rectangleCreator)
        {
            _topoManager = topoManager;
            _rectangleCreator = rectangleCreator;
        }

        /// <summary>
        ///     Выравнивает топо-точки на основании отметок
        /// </summary>
        /// <param name="topoPoints">Список топо-точек</param>
        /// <param name="faces">Список граней</param>
        /// <returns>Если метод выравнивания сработал правильно</returns>
        public bool Align(IList<ITopoPoint> topoPoints, IList<Face> faces)
        {
            // Empty points or faces report failure without touching the topography.
            if(!faces.Any() || !topoPoints.Any())
                return false;
            var elevations = GetElevations(faces);

            _minElevation = elevations.minElevation;
            _maxElevation = elevations.maxElevation;

            var facesTree = _rectangleCreator.GetTree(faces);

            // Holds only points for which some face was hit, each paired with its new height.
            var result = CollectResult(topoPoints, facesTree);

            if(!result.Any())
                return false;

            var points = result.Select((s) => s.Item1).ToList();
            // Forcing the value is valid because CollectResult has already dropped null heights.
            var newElevations = result.Select((s) => s.Item2!.Value).ToList();

            // Both lists keep the same order, so the i-th point receives the i-th height.
            _topoManager.ChangePointsElevationIndividually(points, newElevations);

            return true;

        }

        /// <summary>
        ///     Выравнивает список точек по абсолютной отметке
        /// </summary>
        /// <param name="points"></param>
        /// <param name="faces"></param>
        /// <returns></returns>
        public IList<double?> Align(IList<XYZ> points, IList<Face> faces)
        {
            // Otherwise the result has one entry per input point, with null where no face was
            // found.
            if (!points.Any() || !faces.Any())
                return new List<double?>();

            var elevations = GetElevations(faces);

            _minElevation = elevations.minElevation;
            _maxElevation = elevations.maxElevation;

            var facesTree = CreateRtreeFromFaces(faces);
            return points.Select((s) => GetElevation(s, facesTree)).ToList();
        }

        /// <summary>
        ///     Поменять кривые по абсолютной отметке
        /// </summary>
        /// <returns>Список кривых</returns>
        public IList<Curve> Align(IList<Curve> curves, IList<Face> faces)
        {
            if (!curves.Any() || !faces.Any())
                return new List<Curve>();

            var elevations = GetElevations(faces);

            _minElevation = elevations.minElevation;
            _maxElevation = elevations.maxElevation;

            var facesTree = CreateRtreeFromFaces(faces);
            // An entry is null for a curve none of whose samples hit a face.
            return curves.Select((s) => ElevateCurve(s, facesTree)).ToList();
        }
        /// <summary>
        ///     Заполняет грани и статистику для выравнивания по абсолютной отметке
        /// </summary>
        /// <param name="faces"></param>
        public void Init(IList<Face> faces)
        {
            if (!faces.Any())
                return;

            var elevations = GetElevations(faces);

            _minElevation = elevations.minElevation;
            _maxElevation = elevations.maxElevation;

            _fieldTree = CreateRtreeFromFaces(faces);
        }

        /// <summary>
        ///     Поменять точки по абсолютной отметке
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public IList<double?> Align(IList<XYZ> points)
        {
            // Uses the tree and range stored by Init.
            return points.Select((s) => GetElevation(s, _fieldTree)).ToList();
        }

        private Curve ElevateCurve(Curve curve, RTree<Face> facesTree)
        {
            // Samples the curve into points. A straight line gives two points and is rebuilt as a
            // Line.
            var res = curve.Tessellate();
            var elevations = res.Select((s) => GetElevation(s, facesTree)).ToList();

            // Gives up only when every sample misses.
            if (!elevations.Any((s) => s != null))
                return null;

            // Samples that missed are put at elevation 0, not at their original Z.
            var newPoints = res.Select((s, index) => s.SetElevation(elevations[index] != null ? elevations[index].Value : 0)).ToList();
            
            if (res.Count == 2)
            {
                return Line.CreateBound(newPoints[0], newPoints[1]);
            }

            // Three or more samples become a non-periodic Hermite spline through the lifted
            // points.
            return HermiteSpline.Create(newPoints, false);
            
        }


        RTree<Face> CreateRtreeFromFaces(IList<Face> faces) => _rectangleCreator.GetTree(faces);

        (double minElevation, double maxElevation) GetElevations(IList<Face> faces)
        {
            var rect = _rectangleCreator.GetRectangle(faces);

            // Index 2 of the rectangle is taken as Z. For example, faces spanning Z 10 to 25 give
            // a range of 9.999 to 25.001.
            var minElevation = rect.get(2)!.Value.min - (float)Offset;
            var maxElevation = rect.get(2)!.Value.max + (float)Offset;

            return (minElevation, maxElevation);
        }


        IList<(ITopoPoint, double?)> CollectResult(IList<ITopoPoint> topoPoints, RTree<Face> faces)
        {
            // Pairs each topo point with its height and drops points where nothing was hit.
            var result = topoPoints.Select((s) => (s, GetElevation(s.XYZPoint, faces))).Where(x => x.Item2.HasValue).ToList();

            return result;
        }

        /// <summary>Возвращает значение высоты для точки на основе граней.</summary>
        /// <param name="iniPoint">Начальная точка.</param>
        /// <param name="faces">Кэшированный Rtree список граней.</param> 
        /// <returns>Вертикальная координата.</returns>
        double? GetElevation(XYZ iniPoint, RTree<Face> faces)
        {
            double? res = null;
            XYZ point = null;

            // The first hit stops the search. For a point that misses, the order is the original
            // position, then 4 mm in +X, -X, +Y, -Y and the diagonals, then the same pattern at 14
            // mm.
            foreach (var s in _offsets)
            {
                foreach (XYZ b in _basises)
                {
                    point = iniPoint + (b * s);

                    res = GetElevationForPoint(point, faces);

                    if (res != null)
                        break;
                }

                // Leaves the outer loop once the inner loop has found a height.
                if (res != null)
                    break;
            }

          

            return res;

        }

        double? GetElevationForPoint(XYZ point, RTree<Face> facesTree)
        {
            var minPoint = SetElevationToPoint(point, _minElevation);
            var maxPoint = SetElevationToPoint(point, _maxElevation);

            // Vertical segment at the point's XY, spanning the full padded Z range of the faces.
            var testLine = Line.CreateBound(minPoint, maxPoint);

            // The R-tree narrows the search to faces whose bounds overlap the line's rectangle.
            // Each of those faces is then intersected exactly, and the smallest Z among the hits
            // wins, or null if there are none.
            var elevations = facesTree.Intersects(_rectangleCreator.GetRectangle(testLine, null))
                .ToList()
                .Select((s) => MinElevationOfIntersection(s, testLine))
                .Where((x) => x != null)
                .OrderBy((x) => x.Value)
                .FirstOrDefault();

            return elevations;
        }
       

        /// <summary>
        /// Возвращает минимальную отметку пересечения грани с линией
        /// </summary>
        /// <param name="face"> Грань </param>
        /// <param name="line"> Линия </param>
        /// <returns></returns>
        double? MinElevationOfIntersection(Face face, Line line)
        {

            SetComparisonResult res = face.Intersect(line, out IntersectionResultArray res2);

            // Any result other than Overlap is treated as a miss.
            if (!res.Equals(SetComparisonResult.Overlap))
                return null;

            // When the line crosses the face more than once, the lowest crossing is kept.
            var res3 = res2.Cast<IntersectionResult>().Select((s) => s.XYZPoint.Z).OrderBy((x) => x).FirstOrDefault();

            return res3;
        }

        XYZ SetElevationToPoint(XYZ point, double elevation)
        {
            return new XYZ(point.X, point.Y, elevation);
        }

        public void Dispose()
        {
            // Only the stored tree is held across calls. Trees from the other overloads are local.
            _fieldTree = null;
        }

    }
}
