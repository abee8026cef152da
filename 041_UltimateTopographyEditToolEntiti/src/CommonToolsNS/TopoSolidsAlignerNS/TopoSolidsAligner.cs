/*
 * Computes lists of XYZ points whose heights should change so that a Revit toposolid follows
 * another toposolid or a given set of faces. Each public method first calls Initialise, which
 * stores the document's short-curve tolerance; every later filter uses that tolerance as its
 * equality threshold. Candidate points come from three sources: triangulated top-face vertices,
 * tessellated top-face edges, or plan intersections of flattened top-face edges found through an
 * R-tree. The points aligner then returns one optional elevation per point. That list is read by
 * position against the point list, and the pairs are filtered by comparing each point's Z with its
 * elevation.
 */
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Tools;
using GeometryObject = Autodesk.Revit.DB.GeometryObject;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSolidsAlignerNS;

internal class TopoSolidsAligner : ITopoSolidsAligner {
   private readonly IPointsAligner _pointsAligner;
   private readonly IRTreeXYZComparer _rTreeXyzComparer;
   private readonly IRectangleCreator _rectangleCreator;
   /// <summary>
   /// Both fields are set only by Initialise, so any helper that reads _shortCurveTolerance depends
   /// on Initialise having run earlier in the same public call.
   /// </summary>
   private Document _doc;
   private double _shortCurveTolerance;
   
   public TopoSolidsAligner(IPointsAligner pointsAligner,
      IRTreeXYZComparer rTreeXyzComparer,
      IRectangleCreator rectangleCreator) {
      _pointsAligner = pointsAligner;
      _rTreeXyzComparer = rTreeXyzComparer;
      _rectangleCreator = rectangleCreator;
   }

   /// <summary>
   /// Merges the vertices of both toposolids and removes duplicates within tolerance. It samples
   /// the reference top faces and returns only the points whose Z differs from that elevation by
   /// more than tolerance, with Z moved onto the reference.
   /// </summary>
   public IList<XYZ> Align(Toposolid reference, Toposolid source) {
      Initialise(reference);
      var points = GetPointsToCheck(source);
      var referencePointsToCheck = GetPointsToCheck(reference);
      var allPointsToCheck = _rTreeXyzComparer.InitialiseAndDistinct(points.Concat(referencePointsToCheck).ToList(), _shortCurveTolerance);
      var referenceToposolidFaces = GetReferenceFaces(reference);
      var elevations = GetElevations(allPointsToCheck, referenceToposolidFaces);
      return GetPointsToPaste(allPointsToCheck, elevations);
   }

   /// <summary>
   /// Builds the same candidate set as Align, but returns the points that already lie within
   /// tolerance of the reference faces, with Z snapped to the sampled elevation.
   /// </summary>
   public IList<XYZ> GetAllPoints(Toposolid reference, Toposolid source) {
      Initialise(reference);
      var points = GetPointsToCheck(source);
      var referencePoints = GetPointsToCheck(reference);
      var allPoints = _rTreeXyzComparer.InitialiseAndDistinct(points.Concat(referencePoints).ToList(), _shortCurveTolerance);
      var referenceFaces = GetReferenceFaces(reference);
      var elevations = GetElevations(allPoints, referenceFaces);
      GetPointsWithValue(allPoints, elevations);
      return GetPointsWithValueWithChangedValue(allPoints, elevations);
   }

   /// <summary>
   /// Example with tolerance t: a point at Z = 10 with elevation 10 + t/2 is returned at the
   /// elevation's height. With elevation 10 + 2t, or no elevation, it is dropped.
   /// </summary>
   private IList<XYZ> GetPointsWithValueWithChangedValue(IList<XYZ> finPoints, IList<double?> elevations) {
      return finPoints.Select((s, index) => (s, elevations[index]))
         .Where(x => x.Item2 is not null)
         .Where(x => Math.Abs(x.Item1.Z - x.Item2.Value) < _shortCurveTolerance)
         .Select(s => new XYZ(s.Item1.X, s.Item1.Y, s.Item2.Value))
         .ToList();
   }

   /// <summary>
   /// Drops points with no elevation and sets every remaining Z to its elevation, however small or
   /// large the difference.
   /// </summary>
   private IList<XYZ> GetPointsWithValue(IList<XYZ> finPoints, IList<double?> elevations) {
      return finPoints.Select((s, index) => (s, elevations[index]))
         .Where(x => x.Item2 is not null)
         .Select(s => new XYZ(s.Item1.X, s.Item1.Y, s.Item2.Value))
         .ToList();
   }

   /// <summary>
   /// Tolerance is taken from the source's document, and only the source's own vertices are tested
   /// against the caller's faces.
   /// </summary>
   public IList<XYZ> Align(IList<Face> referenceFaces, Toposolid source) {
      Initialise(source);
      var points = GetPointsToCheck(source);
      var elevations = GetElevations(points, referenceFaces);
      return GetPointsToPaste(points, elevations);
   }

   /// <summary>
   /// Finds where the plan projections of the two top-face edge sets cross and lifts those points
   /// onto the initial faces. It then keeps only the points whose height on forEditing differs from
   /// that by more than ten tolerances. The returned points carry the initial toposolid's
   /// elevation.
   /// </summary>
   public IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid initial, Toposolid forEditing) {
      Initialise(initial);
      var referenceFaces = GetReferenceFaces(initial);
      var referenceCurves = GetFlatEdgeCurvesFromFaces(referenceFaces);
      var forEditingFaces = GetReferenceFaces(forEditing);
      var forEditingCurves = GetFlatEdgeCurvesFromFaces(forEditingFaces);
      var intersectionPoints = Intersect(referenceCurves, forEditingCurves);
      var intersectionPointsElevations = GetElevations(intersectionPoints, referenceFaces);
      var intersectionPointsWithElevation = GetPointsWithValue(intersectionPoints, intersectionPointsElevations);
      var pointsElevations = GetElevations(intersectionPointsWithElevation, forEditingFaces);
      return GetIntersectionPointsToPaste(intersectionPointsWithElevation, pointsElevations);
   }
   
   private IList<Curve> GetFlatEdgeCurvesFromFaces(IList<Face> faces) {
      var referenceEdgeCurves = GetEdgeCurvesFromFaces(faces);
      return FlatCurves(referenceEdgeCurves);
   }
   
   private IList<Curve> GetEdgeCurvesFromFaces(IList<Face> faces) {
      // The hash set removes repeated Edge entries, as judged by Edge equality, before converting
      // them to curves.
      var curves = faces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).ToHashSet();
      return curves.Select(s => s.AsCurve()).ToList();
   }
   /// <summary>
   /// Uses ten times the tolerance as its threshold and returns the points unchanged, so their Z is
   /// the elevation set in the previous step.
   /// </summary>
   private IList<XYZ> GetIntersectionPointsToPaste(IList<XYZ> points, IList<double?> elevations) {
      return points.Select((s, index) => (s, elevations[index]))
         .Where(x => x.Item2 is not null)
         .Where(x => Math.Abs(x.Item1.Z - x.Item2.Value) > _shortCurveTolerance*10)
         .Select(s => s.Item1)
         .ToList();
   }

   /// <summary>
   /// Tessellated edge points of the initial toposolid are returned with their own Z when
   /// forEditing has no elevation there or differs by more than tolerance.
   /// </summary>
   public IList<XYZ> AlignBorderPoints(Toposolid initialToposolid, Toposolid forEditing) {
      Initialise(initialToposolid);
      var points = GetBorderPoints(initialToposolid);
      var referenceFaces = GetReferenceFaces(forEditing);
      var elevations = GetElevations(points, referenceFaces);
      return GetPointsWithoutElevationOrWithChangedElevation(points, elevations);
   }

   /// <summary>
   /// Same sequence as the toposolid overload, except that the faces being edited come from the
   /// element's copied top faces.
   /// </summary>
   public IList<XYZ> AlignByEdgeIntersectionPoints(Toposolid initial, ITopoElement forEditing) {
      Initialise(initial);
      var referenceFaces = GetReferenceFaces(initial);
      var referenceCurves = GetFlatEdgeCurvesFromFaces(referenceFaces);
      var forEditingFaces = forEditing.GetCopyOfTopFaces();
      var forEditingCurves = GetFlatEdgeCurvesFromFaces(forEditingFaces);
      var intersectionPoints = Intersect(referenceCurves, forEditingCurves);
      var intersectionPointsElevations = GetElevations(intersectionPoints, referenceFaces);
      var intersectionPointsWithElevation = GetPointsWithValue(intersectionPoints, intersectionPointsElevations);
      var pointsElevations = GetElevations(intersectionPointsWithElevation, forEditingFaces);
      return GetIntersectionPointsToPaste(intersectionPointsWithElevation, pointsElevations);
   }

   private IList<XYZ> GetPointsWithoutElevationOrWithChangedElevation(IList<XYZ> points, IList<double?> elevations) {
      return points
         .Select((s, index) => (s, elevations[index]))
         .Where((x, index) => ElevationNullOrChanged(x))
         .Select(s => s.Item1)
         .Where(x => x is not null)
         .ToList();
   }

   private bool ElevationNullOrChanged((XYZ, double?) valueTuple) {
      return valueTuple.Item2 is null || (Math.Abs(valueTuple.Item1.Z - valueTuple.Item2.Value) > _shortCurveTolerance);
   }

   private IList<XYZ> GetBorderPoints(Toposolid toposolid) {
      var toposolidTopFaces = HostObjectUtils.GetTopFaces(toposolid).Select(toposolid.GetGeometryObjectFromReference)
         .OfType<Face>();
      // Keeps only edges that occur exactly twice across all loops of all top faces; all other
      // edges are discarded.
      var curves = toposolidTopFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).GroupBy(x => x).Where(x => x.Count() == 2).Select(s=>s.Key.AsCurve());
      // Tessellation includes each curve's end points, and the list is not deduplicated, so shared
      // vertices can appear more than once.
      return curves.SelectMany(s => s.Tessellate()).ToList();
   }
   
   /// <summary>
   /// The R-tree is built from the first list. Each curve of the second list is tested exactly only
   /// against the tree entries whose rectangles meet its own rectangle.
   /// </summary>
   private IList<XYZ> Intersect(IList<Curve> firstCurves, IList<Curve> secondCurves) {
      var tree = CreateTree(firstCurves);
      return secondCurves.SelectMany(s => IntersectCurveWithTree(s, tree)).ToList();
   }

   private IEnumerable<XYZ> IntersectCurveWithTree(Curve curve, RTree<Curve> tree) {
      var rect = _rectangleCreator.GetRectangle(curve);
      return tree.Intersects(rect).SelectMany(s => IntersectCurves(curve, s)).ToList();
   }

   private IEnumerable<XYZ> IntersectCurves(Curve firstCurve, Curve secondCurve) {
      var intersect = firstCurve.Intersect(secondCurve, out var results);
      // Any comparison result other than Overlap yields no points for this pair.
      if(!intersect.Equals(SetComparisonResult.Overlap)) return new List<XYZ>();
      // An intersection within tolerance of an end point of either curve is dropped, so curves
      // that only meet at shared vertices or touching ends add no new points.
      var endPoints = GetEndPoints(firstCurve).Concat(GetEndPoints(secondCurve)).ToList();
      return results.Cast<IntersectionResult>().Select(s => s.XYZPoint).Where(x => x is not null)
         .Where(x => endPoints.All(y => y.DistanceTo(x) > _shortCurveTolerance)).ToList();
   }
   
   private IList<XYZ> GetEndPoints(Curve curve) {
      // Indices 0 and 1 give the start and end points.
      return  Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
   } 
   
   private RTree<Curve> CreateTree(IList<Curve> curves) {
      return _rectangleCreator.GetTree(curves, 0.3);
   }

   private IList<Curve> GetFlatEdgeCurves(Toposolid toposolid) {
      var referenceEdgeCurves = GetEdgeCurves(toposolid);
      return FlatCurves(referenceEdgeCurves);
   }

   /// <summary>
   /// Default entries produced by flattening are removed.
   /// </summary>
   private IList<Curve> FlatCurves(IList<Curve> curves) => GeomUtils.FlatCurves(curves).Where(x => x != default).ToList();

   private IList<Curve> GetEdgeCurves(Toposolid toposolid) {
      var toposolidTopFaces = HostObjectUtils.GetTopFaces(toposolid).Select(toposolid.GetGeometryObjectFromReference)
         .OfType<Face>();
      var curves = toposolidTopFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>()).SelectMany(s => s.Cast<Edge>()).ToHashSet();
      return curves.Select(s => s.AsCurve()).ToList();
   }

   /// <summary>
   /// Keeps only points that have an elevation differing from Z by more than tolerance, and
   /// rebuilds each one at that elevation.
   /// </summary>
   private IList<XYZ> GetPointsToPaste(IList<XYZ> points, IList<double?> elevations) {
      var result = points.Select((s, index) => (s, elevations[index]))
         .Where((x, index) => ElevationChanged(x))
         .Select(SetNewElevation);
      return result.Where(x => x is not null).ToList();
   }

   private bool ElevationChanged((XYZ, double?)arg) {
      return arg.Item2 is not null && Math.Abs(arg.Item1.Z - arg.Item2.Value) > _shortCurveTolerance;
   }

   private XYZ? SetNewElevation((XYZ, double?)arg) {
      if (arg.Item2 is null) return default;
      return new XYZ(arg.Item1.X, arg.Item1.Y, arg.Item2.Value);
   }

   private IList<Face> GetReferenceFaces(Toposolid toposolid) {
      // Top-face references are resolved to geometry objects, and anything that is not a Face is
      // discarded.
      var objects = HostObjectUtils.GetTopFaces(toposolid).Select(toposolid.GetGeometryObjectFromReference);
      return objects.Where(x => x is Face).Cast<Face>().ToList();
   }
   
   /// <summary>
   /// A null entry means the aligner found no elevation for that point on the given faces.
   /// </summary>
   private IList<double?> GetElevations(IList<XYZ> points, IList<Face> referenceFaces) {
      return _pointsAligner.Align(points, referenceFaces);
   }

   private IList<XYZ> GetPointsToCheck(Toposolid source) {
      var referenceFaces = GetReferenceFaces(source);
      var triangulatedFaces = referenceFaces.Select(s => s.Triangulate(0.004)); 
      // A face whose triangulation is null contributes no vertices instead of failing.
      var vertices = triangulatedFaces.SelectMany(s => s?.Vertices ?? new List<XYZ>()).ToList();
      // Vertices shared by adjacent triangles or faces are merged when they lie within tolerance
      // of each other.
      return _rTreeXyzComparer.InitialiseAndDistinct(vertices, _shortCurveTolerance);
   }

   private void Initialise(Toposolid reference) {
      _doc = reference.Document;
      _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
   }
}
