    /*
     * Splits a set of points into three groups by where they lie relative to the boundary curves
     * of a floor, toposolid, footprint roof or sketch profile. Sort collects the edge curves,
     * takes one elevation from the first edge and loads the edges into an R-tree. It then picks
     * out points that sit on an edge endpoint and projects the other points onto nearby edges. The
     * result holds the endpoint matches, the projected points and the points left over. Sort calls
     * Initialize first because the curve getters read the doc and uiApp fields it sets.
     */
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Microsoft.VisualBasic.CompilerServices;
    using RTree;
    using ShapeByTopography.Entitites.FiltersFactoryNS;
    using ShapeByTopography.Entitites.VersionCheckerNS;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    namespace ShapeByTopography.Entitites.PointsSorterNS
    {
        public class PointsSorter
        {
            /// <summary>
            /// Set by Initialize on each Sort call and then read by the curve-gathering helpers.
            /// </summary>
            private Document doc;
            private UIApplication uiApp;

            public PointsSorter()
            {
            }

            public Tuple<List<XYZ>, List<XYZ>, List<XYZ>> Sort(UIApplication uiApp, ElementId elemId, IList<XYZ> points, VersionChecker versionChecker)
            {
                Initialize(uiApp);

                Tuple<List<XYZ>, List<XYZ>, List<XYZ>> result;
                IList<Curve> curves = GetTrianglesEdgesCurves(elemId, versionChecker);
                if (!curves.Any())
                {
                    // With no edges, the first two lists are empty and every input point goes into
                    // the third item.
                    result = new Tuple<List<XYZ>, List<XYZ>, List<XYZ>>(new List<XYZ>(), new List<XYZ>(), (List<XYZ>)points);
                }
                else
                {
                    // Every point is later moved to this one elevation, so only its X and Y
                    // position decides whether it matches an edge.
                    double z = this.GetElevationFromTrianglesEdges(curves);
                    RTree<Curve> rTree = CreateRTreeFromCurves(curves);
                    IList<XYZ> list = this.FilterPointsByProximityToEdges(rTree, points, z);
                    // Except also drops duplicates among the remaining points.
                    List<XYZ> restPoints = points.Except(list).ToList();
                    IList<Tuple<XYZ, XYZ>> firstSortResult = this.SortPointsOnEdges(rTree, restPoints, z);
                    // Refers to the same list as firstSortResult; no second pass runs.
                    IList<Tuple<XYZ, XYZ>> secondSortResult = firstSortResult;
                    // sameZPoints are the original points that found an edge, and pointsWithElev
                    // are their projections in the same order.
                    List<XYZ> sameZPoints = secondSortResult.Where(a => a.Item2 != null).Select(a => a.Item1).ToList<XYZ>();
                    List<XYZ> pointsWithElev = secondSortResult.Where(a => a.Item2 != null).Select(a => a.Item2).ToList<XYZ>();
                    // Whatever was neither on an endpoint nor projected goes into the third group.
                    IList<XYZ> restOfPoints = restPoints.Except(sameZPoints).ToList();
                    // Tuple order: endpoint matches, projected points, leftover points.
                    result = new Tuple<List<XYZ>, List<XYZ>, List<XYZ>>((List<XYZ>)list, pointsWithElev, (List<XYZ>)restOfPoints);
                }
                return result;
            }

            /// <summary>
            /// Checks where points are located in relation to existing hosts edges
            /// </summary>
            /// <param name="rTree"></param>
            /// <param name="points"></param>
            /// <param name="z"></param>
            /// <returns>Points on the edges</returns>
            private IList<XYZ> FilterPointsByProximityToEdges(RTree<Curve> rTree, IList<XYZ> points, double z)
            {
                return points.Where(a => IsOnMatchingCurve(a, rTree , z)).ToList();
            }

            private bool IsOnMatchingCurve(XYZ point, RTree<Curve> rTree, double z)
            {
                XYZ newPoint = Get3dPoint(point, z);

                RtreeManager rtreeManager = new RtreeManager();

                // A small box padded by 0.001 around the lifted point returns candidate curves
                // from the R-tree, which are then checked exactly.
                var rectangle = rtreeManager.GetRectangleFromPoints(new List<XYZ> { newPoint }, 0.001);

                return rTree.Intersects(rectangle).Any(a => IsPointBelongsToCurve(a, newPoint));
            }

            private bool IsPointBelongsToCurve(Curve curve, XYZ point)
            {
                // Unbound curves are rejected before GetEndPoint is called.
                if (!curve.IsBound) return false;

                // Only endpoints count, so a point at the midpoint of an edge fails here and goes
                // on to projection instead.
                return curve.GetEndPoint(0).DistanceTo(point) < 0.001 || 
                    curve.GetEndPoint(1).DistanceTo(point) < 0.001;
            }

            /// <summary>
            /// Checks if points are in proximity to edges within offset
            /// </summary>
            /// <param name="rTree"></param>
            /// <param name="points"></param>
            /// <param name="z"></param>
            /// <returns>List of Tuples where each point is paired with its projection on a nearby edge, or with null</returns>
            private IList<Tuple<XYZ, XYZ>> SortPointsOnEdges(RTree<Curve> rTree, IList<XYZ> points, double z)
            {
                RtreeManager rtreeManager = new RtreeManager();

                // Each point is paired with its projection, or with null when no nearby edge
                // accepts it.
                List<Tuple<XYZ, XYZ>> result = points.Select(a => new Tuple<XYZ, XYZ>(a, GetProjectedPoint(a, z, rTree, rtreeManager))).ToList();

                return result;
            }

            private XYZ GetProjectedPoint(XYZ point, double z, RTree<Curve> rTree, RtreeManager rtreeManager)
            {
                XYZ newPoint = Get3dPoint(point, z);

                // The search box uses the RtreeManager.toleranceProjection padding, not the 0.001
                // used for endpoint matching.
                var rectangle = rtreeManager.GetRectangleFromPoints(new List<XYZ> { newPoint }, RtreeManager.toleranceProjection);

                IList<Curve> curvesClosestToPoint = rTree.Intersects(rectangle);

                // The first candidate with a valid projection wins, in the order the R-tree
                // returns them, which need not be the nearest curve.
                foreach (Curve curve in curvesClosestToPoint)
                {
                    var res = ProjectPointToCurve(curve, newPoint);

                    if (res is null) continue;

                    return res;
                }

                return null;
            }

            /// <summary>
            /// Returns the projection of the point onto the curve when its distance to the curve is within tolerance; otherwise null
            /// </summary>
            /// <param name="curve"></param>
            /// <param name="point"></param>
            private XYZ ProjectPointToCurve(Curve curve, XYZ point)
            {
                try
                {
                    // Any exception, including one from a missing projection result, is caught
                    // below and gives null.
                    XYZ projectedPoint = curve.Project(point).XYZPoint;

                    double distance = projectedPoint.DistanceTo(point);

                    // Projections farther than this fixed distance from the point are discarded.
                    if (distance > 0.006561679790026247) return null;

                    return projectedPoint;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            private XYZ Get3dPoint(XYZ point, double z)
            {
                return new XYZ(point.X, point.Y, z);
            }

            private double GetElevationFromTrianglesEdges(IList<Curve> curves)
            {
                // Only the first tessellated point of the first curve is read, so the whole
                // profile is taken to lie at that elevation.
                var point = curves[0].Tessellate()[0];

                return point.Z;
            }

            /// <param name="curves"></param>
            /// <returns>Returns R-tree with the curves</returns>
            private RTree<Curve> CreateRTreeFromCurves(IList<Curve> curves)
            {
                RtreeManager rtreeManager = new RtreeManager();

                // Each curve's bounding box is padded by 0.001 when it is indexed.
                return rtreeManager.CreateRTreeFromCurves(curves, 0.001);
            }

            private IList<Curve> GetTrianglesEdgesCurves(ElementId elemId, VersionChecker versionChecker)
            {
                // When the sketch property check fails, the sketch is found through dependent
                // elements, whatever type the element is.
                if (!versionChecker.IsEditSketchPropertyExist)
                {
                    return GetCurvesFromProfile(elemId);
                }

                //Get profile for floor or footprint
                Element element = this.doc.GetElement(elemId);

                // A new FiltersFactory is made on each call, so the Revit version is read again
                // every time.
                FiltersFactory filtersFactory = new FiltersFactory(uiApp);

                if (filtersFactory.IsToposolid(element))
                {
                    return GetToposolidCurves(element);
                }

                var type = element.GetType();

                if (type == typeof(Floor))
                {
                    return GetFloorCurves(element);
                }

                if (type == typeof(FootPrintRoof))
                {
                    return GetFootprintRoofCurves(element);
                }

                // Other element types give no curves, and Sort then returns all points as
                // leftovers.
                return new List<Curve>();
            }

            private IList<Curve> GetCurvesFromProfile(ElementId elemId)
            {
                Element element = doc.GetElement(elemId);

                ElementClassFilter elemClassFilter = new ElementClassFilter(typeof(Sketch));

                // Uses the first dependent Sketch found.
                var sketch = (Sketch)doc.GetElement(element.GetDependentElements(elemClassFilter).FirstOrDefault());

                return sketch.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()).ToList();
            }

            private IList<Curve> GetToposolidCurves(Element element)
            {
                var toposolid = (Toposolid)element;

                var sketch = (Sketch)doc.GetElement(toposolid.SketchId);

                return sketch.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()).ToList();
            }

            private IList<Curve> GetFootprintRoofCurves(Element element)
            {
                var footprint = (FootPrintRoof)element;

                var modelCurveArrArray = footprint.GetProfiles();

                // Each roof profile is a set of model curves, and their geometry curves are
                // flattened into one list.
                return modelCurveArrArray.Cast<ModelCurveArray>().SelectMany(a => a.Cast<ModelCurve>()).Select(b => b.GeometryCurve ).ToList();
            }

            private IList<Curve> GetFloorCurves(Element element)
            {
                var floor = (Floor)element;

                var sketch = (Sketch)doc.GetElement(floor.SketchId);

                return sketch.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()).ToList();
            }

            private void Initialize(UIApplication uiApp)
            {
                doc = uiApp.ActiveUIDocument.Document;
                this.uiApp = uiApp;
            }
        }
    }
