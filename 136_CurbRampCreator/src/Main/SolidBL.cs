/*
 * Supplies the geometry and shape-editing steps for building a ramp on a floor, toposolid or roof
 * host. It reads the host's solid and top faces, using stable reference strings to decide which
 * edges bound the top surface and which faces touch the ramp edge. It builds triangle-based helper
 * solids from the ramp points, and it adds, raises or removes slab shape vertices through the
 * element's SlabShapeEditor. Methods that change the model open and commit their own transactions
 * or sketch edit scopes, so callers must not already have a transaction open. The shape editor is
 * enabled only when the host has no modifiable vertices yet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.PressKeyNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

#nullable disable
namespace CurbRampCreator.Main;

/// <summary>Business logic for solids in Revit.</summary>
public static class SolidBL
{
  /// <summary>Get a boundary edge that is on a currently picked edge.</summary>
  public static Curve GetBoundaryEdgeForCurrentPickedEdge(
    Document doc,
    HostObject pickedHostObject,
    Solid pickedSolid,
    Curve pickedEdge)
  {
    // Pipeline: collect the top-surface boundary curves of the picked solid, join them into loops,
    // let CurveLoopsBL orient the loops, flatten them back to curves, and pick the one matching
    // the picked edge.
    List<CurveLoop> list = CurveLoopsBL.CreateCurveLoops(SolidBL.FindBoundaryCurves(pickedHostObject, pickedSolid).ToList<Curve>()).ToList<CurveLoop>();
    CurveLoopsBL.FlipCurveLoops(doc, list);
    List<Curve> boundaryFromProfile = CurvesBL.GetAllBoundaryCurvesFromProfile(list);
    return CurvesBL.GetBoundaryForCurrentPoint(doc, pickedEdge, boundaryFromProfile);
  }

  /// <summary>Get edges from geometry by their representation.</summary>
  public static List<(Face Face, string Representation)> GetEdgesByRepresentation(
    Document doc,
    List<Face> topFacesFromGeometry)
  {
    // Created on the first edge found, so it stays null until at least one face has an edge.
    List<(Face, string)> tupleList = (List<(Face, string)>) null;
    foreach (Face face in topFacesFromGeometry)
    {
      foreach (EdgeArray edgeLoop in face.EdgeLoops)
      {
        foreach (Autodesk.Revit.DB.Edge edge in edgeLoop)
        {
          if (tupleList == null)
            tupleList = new List<(Face, string)>();
          // The stable representation string identifies an edge independently of which face it was
          // reached from, so it is used as the grouping key.
          tupleList.Add((face, edge.Reference.ConvertToStableRepresentation(doc)));
        }
      }
    }
    // An edge shared by two top faces shows up once per face; grouping by its representation keeps
    // only the first (face, representation) pair, so each edge is listed once.
    return tupleList.GroupBy<(Face, string), string>((Func<(Face, string), string>) (g => g.Item2)).Select<IGrouping<string, (Face, string)>, (Face, string)>((Func<IGrouping<string, (Face, string)>, (Face, string)>) (g => g.First<(Face, string)>())).ToList<(Face, string)>();
  }

  /// <summary>Get all points from a solid.</summary>
  public static List<XYZ> GetAllPointsFromSolid(Solid solid)
  {
    List<XYZ> allPointsFromSolid = new List<XYZ>();
    foreach (Autodesk.Revit.DB.Edge edge in solid.Edges)
    {
      Curve curve = edge.AsCurve();
      // Tessellate yields both endpoints of each edge, so a vertex shared by several edges appears
      // once per edge; duplicates are not removed.
      List<XYZ> list = curve.Tessellate().ToList<XYZ>();
      allPointsFromSolid.AddRange((IEnumerable<XYZ>) list);
    }
    return allPointsFromSolid;
  }

  /// <summary>Get boundary curves of a solid model in Revit.</summary>
  public static IEnumerable<Curve> FindBoundaryCurves(HostObject hostObjectElement, Solid solid)
  {
    // Builds the set of top-face reference strings once, so each edge test below is a hash lookup
    // rather than a new call to HostObjectUtils.
    HashSet<string> topFacesReferencesStrings = new HashSet<string>(HostObjectUtils.GetTopFaces(hostObjectElement).Select<Reference, string>((Func<Reference, string>) (r => r.ConvertToStableRepresentation(hostObjectElement.Document))));
    // Every solid edge is tested; edges that do not border exactly one top face come back null and
    // are filtered out, leaving only the outline of the top surface.
    List<Curve> list = solid.Edges.Cast<Autodesk.Revit.DB.Edge>().ToList<Autodesk.Revit.DB.Edge>().Select<Autodesk.Revit.DB.Edge, Curve>((Func<Autodesk.Revit.DB.Edge, Curve>) (e => SolidBL.GetBoundaryCurve(hostObjectElement, e, topFacesReferencesStrings))).Where<Curve>((Func<Curve, bool>) (c => c != null)).ToList<Curve>();
    return (IEnumerable<Curve>) list;
  }

  /// <summary>Gets the boundary of a solid.</summary>
  public static Curve GetBoundaryCurve(
    HostObject hostObjectElement,
    Autodesk.Revit.DB.Edge edge,
    HashSet<string> topFacesReferences)
  {
    // An edge has at most two adjacent faces, indexed 0 and 1. Only those whose stable reference
    // is in the top-face set are kept, so the solid must have been read with references computed,
    // or Face.Reference is null.
    List<Face> faceList = ((IEnumerable<int>) new int[2]{ 0, 1 }).Select<int, Face>((Func<int, Face>) (_ => edge.GetFace(_))).Where<Face>((Func<Face, bool>) (_ => _ != (Face) null && topFacesReferences.Contains(_.Reference.ConvertToStableRepresentation(hostObjectElement.Document)))).ToList<Face>();
    // Exactly one top face means the edge lies on the outer rim of the top surface, for example
    // between the top face and a side face. Zero (a side or bottom edge) or two (a seam between
    // two top faces) yields null. The curve is oriented to follow that top face.
    return !faceList.Count.Equals(1) ? (Curve) null : edge.AsCurveFollowingFace(faceList.First<Face>());
  }

  /// <summary>
  /// Builds up to six helper solids from triangles around the ramp points: the area in front of the
  /// starting line, the ramp quad, the two flare triangles and the two areas outside the flares.
  /// Each is added only if the builder returns a Solid.
  /// </summary>
  public static List<Solid> GetSolidForSearchingPointsToDelete(
    UIApplication uiapp,
    DataFromSelection dataFromSelection,
    RampPoints rampPoints,
    List<Curve> edgeCurves)
  {
    Document document = uiapp.ActiveUIDocument.Document;
    List<Solid> pointsToDelete = new List<Solid>();
    ElementId id = ElementId.Parse(dataFromSelection.PickedHostElement);
    Element element = document.GetElement(id);
    Line bound1 = Line.CreateBound(rampPoints.LeftSide.StartingPointBot, rampPoints.RightSide.StartingPointBot);
    // Midpoints of the bottom starting line and of the running line; the vector between them gives
    // the direction in which the ramp continues past its start.
    XYZ pointInTheMiddle = ((Curve) bound1).Evaluate(0.5, true);
    Line bound2 = Line.CreateBound(rampPoints.LeftSide.RampRunning, rampPoints.RightSide.RampRunning);
    XYZ end = ((Curve) bound2).Evaluate(0.5, true);
    XYZ direction1 = (pointInTheMiddle - end).Normalize();
    double num1 = CurvesBL.GetMaxWidthOfCurves(uiapp, rampPoints, edgeCurves);
    // Extension distance: the widest edge curve plus 5 units. Example: a max width of 3 gives num2
    // = 8, so each outward point lies 8 units beyond its starting point.
    double num2 = num1 + 5.0;
    // Per-side directions from the running point toward the starting point; the starting points
    // are pushed further along these to build the outer triangles.
    XYZ direction2 = (rampPoints.LeftSide.StartingPointBot - rampPoints.LeftSide.RampRunning).Normalize();
    XYZ direction3 = (rampPoints.RightSide.StartingPointBot - rampPoints.RightSide.RampRunning).Normalize();
    // Vector from the running point to the flare point. Adding it to the flare point (xyz3, xyz6)
    // gives a point twice as far from the running point in the same direction, widening the flare
    // region outward.
    XYZ xyz1 = rampPoints.LeftSide.SideFlareOnEdge - rampPoints.LeftSide.RampRunning;
    XYZ xyz2 = rampPoints.LeftSide.StartingPointBot + num2 * direction2;
    XYZ xyz3 = rampPoints.LeftSide.SideFlareOnEdge + xyz1;
    XYZ xyz4 = rampPoints.RightSide.SideFlareOnEdge - rampPoints.RightSide.RampRunning;
    XYZ xyz5 = rampPoints.RightSide.StartingPointBot + num2 * direction3;
    XYZ xyz6 = rampPoints.RightSide.SideFlareOnEdge + xyz4;
    // Far apex in front of the ramp: the bottom midpoint moved num2 along the running-to-start
    // direction. Example: midpoint (0,0,0), running midpoint (0,-4,0), num2 8 gives xyz7 =
    // (0,8,0).
    XYZ xyz7 = pointInTheMiddle + direction1 * num2;
    Solid solid1 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder1 = new TessellatedShapeBuilder();
    // Four triangles fanning from xyz7 across the starting line form the first helper shape: left
    // start, left extension, apex, midpoint, right start, right extension.
    TessellatedFace face1 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      xyz2,
      xyz7
    }, ElementId.InvalidElementId);
    TessellatedFace face2 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      xyz7,
      pointInTheMiddle
    }, ElementId.InvalidElementId);
    TessellatedFace face3 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      pointInTheMiddle,
      xyz7,
      rampPoints.RightSide.StartingPointBot
    }, ElementId.InvalidElementId);
    TessellatedFace face4 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.RightSide.StartingPointBot,
      xyz7,
      xyz5
    }, ElementId.InvalidElementId);
    // The face set is opened as a solid candidate; with the Mesh fallback the builder may return a
    // Mesh instead, which the 'as Solid' cast below turns into null so the shape is skipped.
    tessellatedShapeBuilder1.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder1.AddFace(face1);
    tessellatedShapeBuilder1.AddFace(face2);
    tessellatedShapeBuilder1.AddFace(face3);
    tessellatedShapeBuilder1.AddFace(face4);
    tessellatedShapeBuilder1.CloseConnectedFaceSet();
    tessellatedShapeBuilder1.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder1.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder1.Build();
    TessellatedShapeBuilderResult buildResult1 = tessellatedShapeBuilder1.GetBuildResult();
    // Nothing is read when the build produced no face sets or the outcome is Nothing; only the
    // first geometric object is taken.
    if (buildResult1.GetNumberOfFaceSets() > 0 && buildResult1.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid1 = buildResult1.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid1 != (Solid) null)
      pointsToDelete.Add(solid1);
    Solid solid2 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder2 = new TessellatedShapeBuilder();
    // Second shape: the ramp quad between the starting and running points, split into two
    // triangles along the diagonal from the left starting point to the right running point.
    TessellatedFace face5 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      rampPoints.LeftSide.RampRunning,
      rampPoints.RightSide.RampRunning
    }, ElementId.InvalidElementId);
    TessellatedFace face6 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.RightSide.StartingPointBot,
      rampPoints.RightSide.RampRunning,
      rampPoints.LeftSide.StartingPointBot
    }, ElementId.InvalidElementId);
    tessellatedShapeBuilder2.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder2.AddFace(face5);
    tessellatedShapeBuilder2.AddFace(face6);
    tessellatedShapeBuilder2.CloseConnectedFaceSet();
    tessellatedShapeBuilder2.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder2.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder2.Build();
    TessellatedShapeBuilderResult buildResult2 = tessellatedShapeBuilder2.GetBuildResult();
    if (buildResult2.GetNumberOfFaceSets() > 0 && buildResult2.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid2 = buildResult2.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid2 != (Solid) null)
      pointsToDelete.Add(solid2);
    Solid solid3 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder3 = new TessellatedShapeBuilder();
    // Third shape: the single left flare triangle between the starting point, flare point and
    // running point.
    TessellatedFace face7 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      rampPoints.LeftSide.SideFlareOnEdge,
      rampPoints.LeftSide.RampRunning
    }, ElementId.InvalidElementId);
    tessellatedShapeBuilder3.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder3.AddFace(face7);
    tessellatedShapeBuilder3.CloseConnectedFaceSet();
    tessellatedShapeBuilder3.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder3.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder3.Build();
    TessellatedShapeBuilderResult buildResult3 = tessellatedShapeBuilder3.GetBuildResult();
    if (buildResult3.GetNumberOfFaceSets() > 0 && buildResult3.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid3 = buildResult3.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid3 != (Solid) null)
      pointsToDelete.Add(solid3);
    Solid solid4 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder4 = new TessellatedShapeBuilder();
    // Fourth shape: the region outside the left flare, bounded by the pushed starting point xyz2
    // and the pushed flare point xyz3.
    TessellatedFace face8 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      xyz2,
      xyz3
    }, ElementId.InvalidElementId);
    TessellatedFace face9 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.LeftSide.StartingPointBot,
      xyz3,
      rampPoints.LeftSide.SideFlareOnEdge
    }, ElementId.InvalidElementId);
    tessellatedShapeBuilder4.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder4.AddFace(face8);
    tessellatedShapeBuilder4.AddFace(face9);
    tessellatedShapeBuilder4.CloseConnectedFaceSet();
    tessellatedShapeBuilder4.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder4.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder4.Build();
    TessellatedShapeBuilderResult buildResult4 = tessellatedShapeBuilder4.GetBuildResult();
    if (buildResult4.GetNumberOfFaceSets() > 0 && buildResult4.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid4 = buildResult4.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid4 != (Solid) null)
      pointsToDelete.Add(solid4);
    Solid solid5 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder5 = new TessellatedShapeBuilder();
    // Fifth shape: the right flare triangle, mirroring the third.
    TessellatedFace face10 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.RightSide.StartingPointBot,
      rampPoints.RightSide.SideFlareOnEdge,
      rampPoints.RightSide.RampRunning
    }, ElementId.InvalidElementId);
    tessellatedShapeBuilder5.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder5.AddFace(face10);
    tessellatedShapeBuilder5.CloseConnectedFaceSet();
    tessellatedShapeBuilder5.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder5.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder5.Build();
    TessellatedShapeBuilderResult buildResult5 = tessellatedShapeBuilder5.GetBuildResult();
    if (buildResult5.GetNumberOfFaceSets() > 0 && buildResult5.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid5 = buildResult5.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid5 != (Solid) null)
      pointsToDelete.Add(solid5);
    Solid solid6 = (Solid) null;
    TessellatedShapeBuilder tessellatedShapeBuilder6 = new TessellatedShapeBuilder();
    // Sixth shape: the region outside the right flare, using xyz5 and xyz6 just as the fourth
    // shape uses xyz2 and xyz3.
    TessellatedFace face11 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.RightSide.StartingPointBot,
      xyz5,
      xyz6
    }, ElementId.InvalidElementId);
    TessellatedFace face12 = new TessellatedFace((IList<XYZ>) new List<XYZ>()
    {
      rampPoints.RightSide.StartingPointBot,
      xyz6,
      rampPoints.RightSide.SideFlareOnEdge
    }, ElementId.InvalidElementId);
    tessellatedShapeBuilder6.OpenConnectedFaceSet(true);
    tessellatedShapeBuilder6.AddFace(face11);
    tessellatedShapeBuilder6.AddFace(face12);
    tessellatedShapeBuilder6.CloseConnectedFaceSet();
    tessellatedShapeBuilder6.Target = TessellatedShapeBuilderTarget.Solid;
    tessellatedShapeBuilder6.Fallback = TessellatedShapeBuilderFallback.Mesh;
    tessellatedShapeBuilder6.Build();
    TessellatedShapeBuilderResult buildResult6 = tessellatedShapeBuilder6.GetBuildResult();
    if (buildResult6.GetNumberOfFaceSets() > 0 && buildResult6.Outcome != TessellatedShapeBuilderOutcome.Nothing)
      solid6 = buildResult6.GetGeometricalObjects().First<GeometryObject>() as Solid;
    if (solid6 != (Solid) null)
      pointsToDelete.Add(solid6);
    // The list keeps the build order above with failed builds left out, so a position in it does
    // not always identify the same shape.
    return pointsToDelete;
  }

  /// <summary>
  /// Gets faces from solid that are on current ramp points edge.
  /// </summary>
  public static List<Face> GetFacesFromSolidForCurrentRampPoints(
    Document doc,
    DataFromSelection dataFromSelection,
    RampPoints rampPoints)
  {
    List<Face> list1 = new List<Face>();
    Element element = doc.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement));
    // Returns an empty list when the picked element is not a HostObject, since top faces can only
    // be queried for host objects.
    if (!(element is HostObject hostObjectElement))
      return list1;
    List<Curve> list2 = dataFromSelection.HighlightedLoop.GetSplineBetweenPoints(rampPoints.LeftSide.SideFlareOnEdge, rampPoints.RightSide.SideFlareOnEdge);
    // The ramp edge is the highlighted loop between the two flare points merged into one curve;
    // for an extended ramp CurvesBL trims it to the sketch boundary first.
    Curve originalRampEdge = CurvesBL.CombineAllCurvesToSpline(list2);
    if (rampPoints.IsExtended)
      originalRampEdge = CurvesBL.TempTrimBoundaryForTheSketchBoundary(doc, element, rampPoints, originalRampEdge);
    // References must be computed here, because every top-face test below converts Face.Reference
    // to a stable string.
    Solid solid = SolidBL.GetSolidFromElement(doc, (Element) hostObjectElement, true);
    if (solid != (Solid) null)
    {
      List<string> topRepresentationList = ((IEnumerable<Reference>) HostObjectUtils.GetTopFaces(hostObjectElement)).Select<Reference, string>((Func<Reference, string>) (r => r.ConvertToStableRepresentation(doc))).ToList<string>();
      if (topRepresentationList.Any<string>())
      {
        List<Face> list3 = new List<Face>();
        list3.AddRange(solid.Faces.Cast<Face>());
        List<Face> list4 = list3.Where<Face>((Func<Face, bool>) (f => topRepresentationList.Contains(f.Reference.ConvertToStableRepresentation(doc)))).ToList<Face>();
        foreach (Face face in list4)
        {
          // Per-face tallies: flag1 a hit at the edge start, flag2 a hit at the edge end, flag3 a
          // hit strictly inside, flag4 at least one hit, flag5 at least two hits.
          bool flag1 = false;
          bool flag2 = false;
          bool flag3 = false;
          bool flag4 = false;
          bool flag5 = false;
          foreach (EdgeArray edgeLoop in face.EdgeLoops)
          {
            foreach (Autodesk.Revit.DB.Edge edge in edgeLoop)
            {
              // Both endpoints of every edge are projected onto the ramp edge; a distance under
              // 0.0001 counts as a hit. Consecutive edges share a vertex, so one vertex on the
              // ramp edge normally counts twice.
              Curve curve = edge.AsCurve();
              XYZ endPoint1 = curve.GetEndPoint(0);
              XYZ endPoint2 = curve.GetEndPoint(1);
              IntersectionResult intersectionResult1 = originalRampEdge.Project(endPoint1);
              if (intersectionResult1.Distance < 0.0001)
              {
                if (flag4)
                  flag5 = true;
                else
                  flag4 = true;
                // The normalized parameter places the hit: within 0.0001 of 0 is the start, within
                // 0.0001 of 1 is the end, anything else is interior.
                if (originalRampEdge.ComputeNormalizedParameter(intersectionResult1.Parameter) < 0.0001)
                  flag1 = true;
                else if (1.0 - originalRampEdge.ComputeNormalizedParameter(intersectionResult1.Parameter) < 0.0001)
                  flag2 = true;
                else
                  flag3 = true;
              }
              IntersectionResult intersectionResult2 = originalRampEdge.Project(endPoint2);
              if (intersectionResult2.Distance < 0.0001)
              {
                if (flag4)
                  flag5 = true;
                else
                  flag4 = true;
                if (originalRampEdge.ComputeNormalizedParameter(intersectionResult2.Parameter) < 0.0001)
                  flag1 = true;
                else if (1.0 - originalRampEdge.ComputeNormalizedParameter(intersectionResult2.Parameter) < 0.0001)
                  flag2 = true;
                else
                  flag3 = true;
              }
            }
          }
          // A face is kept when it has two or more hits, at least one interior hit, and does not
          // touch both ends. Example: one vertex at parameter 0.4 (counted twice by its two edges)
          // qualifies; a face touching parameters 0 and 1 is rejected even with an interior hit.
          bool flag6 = flag5 && !(flag1 & flag2) & flag3;
          if (flag6)
            list1.Add(face);
        }
      }
    }
    return list1;
  }

  /// <summary>Get solid from Element.</summary>
  public static Solid GetSolidFromElement(
    Document doc,
    Element hostElement,
    bool computeReference = false)
  {
    // Default options return geometry without references; with computeReference set, faces and
    // edges carry references and the active view's settings apply, which the stable-representation
    // lookups need.
    Options options = new Options();
    if (computeReference)
    {
      options.ComputeReferences = true;
      options.IncludeNonVisibleObjects = true;
      options.View = doc.ActiveView;
    }
    // Only the first top-level Solid is returned, or null if there is none; solids nested in
    // geometry instances are not searched.
    return hostElement.get_Geometry(options).FirstOrDefault<GeometryObject>((Func<GeometryObject, bool>) (go => go is Solid)) as Solid;
  }

  /// <summary>
  /// Get list of points for every face from ramp points in order (left side, sides, right side).
  /// </summary>
  public static List<List<XYZ>> GetListOfPointsForEveryFaceFromRampPoints(
    RampPoints rampPoints)
  {
    // Three point lists in order: the left flare triangle, the middle quad (left start, left
    // running, right running, right start, in loop order) and the right flare triangle.
    List<List<XYZ>> pointsForEveryFaceFromRampPoints = new List<List<XYZ>>();
    List<XYZ> xyzList1 = new List<XYZ>();
    xyzList1.Add(rampPoints.LeftSide.SideFlareOnEdge);
    xyzList1.Add(rampPoints.LeftSide.StartingPointBot);
    xyzList1.Add(rampPoints.LeftSide.RampRunning);
    pointsForEveryFaceFromRampPoints.Add(xyzList1);
    List<XYZ> xyzList2 = new List<XYZ>();
    xyzList2.Add(rampPoints.LeftSide.StartingPointBot);
    xyzList2.Add(rampPoints.LeftSide.RampRunning);
    xyzList2.Add(rampPoints.RightSide.RampRunning);
    xyzList2.Add(rampPoints.RightSide.StartingPointBot);
    pointsForEveryFaceFromRampPoints.Add(xyzList2);
    List<XYZ> xyzList3 = new List<XYZ>();
    xyzList3.Add(rampPoints.RightSide.SideFlareOnEdge);
    xyzList3.Add(rampPoints.RightSide.StartingPointBot);
    xyzList3.Add(rampPoints.RightSide.RampRunning);
    pointsForEveryFaceFromRampPoints.Add(xyzList3);
    return pointsForEveryFaceFromRampPoints;
  }

  /// <summary>Paint faces with material.</summary>
  public static void PaintFacesWithMaterial(
    Document doc,
    string pickedHostElement,
    List<Face> solidFaces,
    ElementId materialId)
  {
    // The id string is parsed once, and all faces are painted in one transaction, so one commit
    // covers the whole batch.
    ElementId elementId = ElementId.Parse(pickedHostElement);
    using (Transaction transaction = new Transaction(doc))
    {
      transaction.Start("Main_PaintFace");
      foreach (Face solidFace in solidFaces)
        doc.Paint(elementId, solidFace, materialId);
      transaction.Commit();
    }
  }

  /// <summary>
  /// Delete point from sketch.
  /// </summary>
  public static void DeletePointFromSketch(
    UIApplication uiapp,
    XYZ position,
    DataFromSelection dataFromSelection)
  {
    Document document = uiapp.ActiveUIDocument.Document;
    ElementId id = ElementId.Parse(dataFromSelection.PickedHostElement);
    Element element = document.GetElement(id);
    ElementClassFilter filter = new ElementClassFilter(typeof (Sketch));
    // Uses the first dependent Sketch of the host; the method returns if that element is not a
    // Sketch.
    if (!(document.GetElement(element.GetDependentElements((ElementFilter) filter).First<ElementId>()) is Sketch sketch))
      return;
    CurveArrArray profile = sketch.Profile;
  }

  /// <summary>Get max elevation for all solids by Z axis.</summary>
  public static double GetMaxElevationForAllSolids(List<Solid> solids)
  {
    double val1 = 0.0;
    // Seeded from the first solid, so the list must contain at least one solid; First throws on an
    // empty list.
    val1 = solids.First<Solid>().GetBoundingBox().Max.Z;
    foreach (Solid solid in solids)
    {
      BoundingBoxXYZ boundingBox = solid.GetBoundingBox();
      if (boundingBox.Max.Z > val1)
        val1 = boundingBox.Max.Z;
    }
    return val1;
  }

  /// <summary>Delete point in host element.</summary>
  public static void DeletePointInHostElement(
    Document document,
    Element el,
    SlabShapeVertex vertexItem)
  {
    SlabShapeEditor shapeEditorFromPickedElement = SolidBL.GetSlabShapeEditorFromPickedElement(document, el);
    string versionBuild = document.Application.VersionBuild;
    // The first two dot-separated parts of VersionBuild are parsed as integers and pick the
    // deletion route.
    int int32_1 = Int32.Parse(versionBuild.Split('.')[0]);
    int int32_2 = Int32.Parse(versionBuild.Split('.')[1]);
    // Only a first part equal to 24 leads to any deletion; any other value returns without
    // changes.
    if (int32_1 != 24)
      return;
    // A second part of 0 or less takes the sketch-edit route, and any higher value calls
    // DeletePoint directly. Example: parts 24 and 0 go to DeletePointForRevit2024, and 24 and 1 go
    // to DeletePointForRevit2024Version1.
    if (int32_2 <= 0)
      SolidBL.DeletePointForRevit2024(document, el, shapeEditorFromPickedElement, vertexItem);
    else
      SolidBL.DeletePointForRevit2024Version1(document, el, shapeEditorFromPickedElement, vertexItem);
  }

  /// <summary>
  /// Deletes the vertex through the shape editor in a single transaction.
  /// </summary>
  private static void DeletePointForRevit2024Version1(
    Document document,
    Element el,
    SlabShapeEditor shapeEditor,
    SlabShapeVertex vertexItem)
  {
    using (Transaction transaction = new Transaction(document))
    {
      transaction.Start("Main_DeletePoint");
      shapeEditor.DeletePoint(vertexItem);
      transaction.Commit();
    }
  }

  /// <summary>
  /// Edits the host's sketch twice around the vertex position: the first scope adds a small
  /// circular model curve centred on the vertex at the sketch plane's height, and the second scope
  /// deletes that curve again.
  /// </summary>
  private static void DeletePointForRevit2024(
    Document document,
    Element el,
    SlabShapeEditor shapeEditor,
    SlabShapeVertex vertexItem)
  {
    ElementClassFilter filter = new ElementClassFilter(typeof (Sketch));
    ElementId id = el.GetDependentElements((ElementFilter) filter).First<ElementId>();
    Sketch element = document.GetElement(id) as Sketch;
    // The circle is centred at the vertex X and Y but at the sketch plane origin's Z, so it lies
    // in the sketch plane rather than at the vertex's shaped height.
    double z = element.SketchPlane.GetPlane().Origin.Z;
    XYZ center = new XYZ(vertexItem.Position.X, vertexItem.Position.Y, z);
    Curve curve1 = (Curve) Arc.Create(center, 0.0026246719160104987, 0.0, 2.0 * Math.PI, XYZ.BasisX, XYZ.BasisY);
    ElementId invalidElementId = ElementId.InvalidElementId;
    // The same preprocessor is attached to both inner transactions and both scope commits, so
    // failures raised by the sketch edits go through its handling.
    SketchFailurePreProcessor preprocessor = new SketchFailurePreProcessor();
    using (SketchEditScope sketchEditScope = new SketchEditScope(document, "DeletePointMod"))
    {
      sketchEditScope.Start(id);
      using (Transaction transaction = new Transaction(document, "ModifySketch"))
      {
        preprocessor.Set(transaction);
        transaction.Start();
        document.Regenerate();
        XYZ xyz = curve1.Tessellate().FirstOrDefault<XYZ>();
        // After regeneration, the circle's first tessellated point gives its actual Z; the curve
        // is shifted by the difference to the plane height, with 0 used when tessellation yields
        // no point.
        double num = xyz != (XYZ) null ? xyz.Z : 0.0;
        double height = z - num;
        Transform transform = Transform.CreateTranslation(XYZ.BasisZ * height);
        Curve geomCurve = curve1.CreateTransformed(transform);
        ModelCurve modelCurve = document.Create.NewModelCurve(geomCurve, element.SketchPlane);
        // Holds the new curve's id so the second scope can delete it; it remains the invalid id if
        // no curve was created.
        invalidElementId = modelCurve.Id;
        transaction.Commit();
      }
      sketchEditScope.Commit((IFailuresPreprocessor) preprocessor);
    }
    // Ids are compared as strings; the second edit scope runs only when a curve id was actually
    // recorded.
    if (!(invalidElementId.ToString() != ElementId.InvalidElementId.ToString()))
      return;
    using (SketchEditScope sketchEditScope = new SketchEditScope(document, "DeletePointMod"))
    {
      sketchEditScope.Start(id);
      using (Transaction transaction = new Transaction(document, "ModifySketch"))
      {
        preprocessor.Set(transaction);
        transaction.Start();
        document.Delete(invalidElementId);
        transaction.Commit();
      }
      sketchEditScope.Commit((IFailuresPreprocessor) preprocessor);
    }
  }

  /// <summary>Interpolate edge of a ramp.</summary>
  public static bool InterpolateEdgeOfRamp(
    UIApplication uiapp,
    DataFromSelection dataFromSelection,
    List<Solid> solids,
    List<Curve> edgeCurves,
    List<Curve> allSketchCurves,
    double runningLength)
  {
    bool flag1 = false;
    Document document = uiapp.ActiveUIDocument.Document;
    // The host's bounding box sets the vertical span of the probe lines: 10 units above its top
    // and 10 units below its bottom, so each vertical line crosses every helper solid at that XY.
    HostObject element = uiapp.ActiveUIDocument.Document.GetElement(ElementId.Parse(dataFromSelection.PickedHostElement)) as HostObject;
    BoundingBoxXYZ boundingBox = ((Element) element).get_BoundingBox((View) null);
    double num1 = boundingBox.Min.Z - 10.0;
    double num2 = boundingBox.Max.Z + 10.0;
    SlabShapeEditor shapeEditorFromPickedElement = SolidBL.GetSlabShapeEditorFromPickedElement(document, dataFromSelection.PickedHostElement);
    // Only vertices with a modifiable sub-element are listed; their positions are used to drop new
    // points that already exist.
    List<SlabShapeVertex> list1 = shapeEditorFromPickedElement.SlabShapeVertices.Cast<SlabShapeVertex>().Where<SlabShapeVertex>((Func<SlabShapeVertex, bool>) (v => v.HasModifiableSubElement)).ToList<SlabShapeVertex>();
    List<XYZ> curvePoints = edgeCurves.SelectMany<Curve, XYZ>((Func<Curve, IEnumerable<XYZ>>) (c => (IEnumerable<XYZ>) c.Tessellate())).ToList<XYZ>();
    // Each tessellated point of the edge curves is mapped through GetPointAtRunningLength with the
    // running length, and then ExceptWithTolerance, with a tolerance of 0.001, removes those that
    // match existing vertex positions.
    List<XYZ> list2 = curvePoints.Select<XYZ, XYZ>((Func<XYZ, XYZ>) (p => p.GetPointAtRunningLength(runningLength, edgeCurves, allSketchCurves))).ToList<XYZ>();
    List<XYZ> list3 = list2.ExceptWithTolerance<XYZ>(list1.Select<SlabShapeVertex, XYZ>((Func<SlabShapeVertex, XYZ>) (v => v.Position)), 0.001).ToList<XYZ>();
    using (Transaction transaction = new Transaction(document))
    {
      transaction.Start("J_LoadFamilies");
      foreach (XYZ xyz in list3)
        shapeEditorFromPickedElement.AddPoint(xyz);
      // The batch of added points is committed only while the editor reports IsEnabled; otherwise
      // the transaction is rolled back with failures cleared, so none of the points remain.
      if (shapeEditorFromPickedElement.IsEnabled)
      {
        transaction.Commit();
      }
      else
      {
        FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
        FailureHandlingOptions options = failureHandlingOptions.SetClearAfterRollback(true);
        transaction.RollBack(options);
      }
      // True when the points were committed; the return value reports this to the caller.
      flag1 = transaction.GetStatus() != TransactionStatus.RolledBack;
    }
    // The height pass runs only after a rollback. The editor is fetched again because the earlier
    // one was read before the rolled-back changes.
    if (!flag1)
    {
      shapeEditorFromPickedElement = SolidBL.GetSlabShapeEditorFromPickedElement(document, dataFromSelection.PickedHostElement);
      List<SlabShapeVertex> list4 = shapeEditorFromPickedElement.SlabShapeVertices.Cast<SlabShapeVertex>().Where<SlabShapeVertex>((Func<SlabShapeVertex, bool>) (v => v.HasModifiableSubElement)).ToList<SlabShapeVertex>();
      using (Transaction transaction = new Transaction(document))
      {
        transaction.Start($"{"J"}_ModifyHeights");
        foreach (SlabShapeVertex slabShapeVertex in list4)
        {
          foreach (Solid solid in solids)
          {
            bool flag2 = false;
            foreach (Face face in solid.Faces)
            {
              XYZ position = slabShapeVertex.Position;
              // A vertical line through each vertex is intersected with the faces of each helper
              // solid; the first face hit sets the height and stops the search for that vertex.
              Curve curve = (Curve) Line.CreateBound(new XYZ(position.X, position.Y, num2), new XYZ(position.X, position.Y, num1));
              IntersectionResultArray results = (IntersectionResultArray) null;
              if (face.Intersect(curve, out results) != SetComparisonResult.Disjoint && results != null && results.Size > 0)
              {
                IntersectionResult result = results.Cast<IntersectionResult>().First<IntersectionResult>();
                XYZ xyzPoint = result.XYZPoint;
                // The vertex is raised by the hit's Z minus the host elevation. Example: a hit at
                // 10.5 with HostObjectElevation 10.0 gives a delta of 0.5.
                double delta = xyzPoint.Z - dataFromSelection.HostObjectElevation;
                shapeEditorFromPickedElement.ModifySubElement(slabShapeVertex, delta);
                flag2 = true;
                break;
              }
            }
            if (flag2)
              break;
          }
        }
        transaction.Commit();
      }
    }
    return flag1;
  }

  /// <summary>
  /// Get a slab shape editor from a picked element. Along with starting the shape editor.
  /// </summary>
  public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(
    Document doc,
    string pickedHostElement,
    bool initializeShapeEditor = false)
  {
    SlabShapeEditor shapeEditor = (SlabShapeEditor) null;
    Element element = doc.GetElement(ElementId.Parse(pickedHostElement));
    // With initializeShapeEditor set, the editor is enabled in its own transaction first if the
    // host has no modifiable vertices.
    if (initializeShapeEditor)
      SolidBL.InitializeSlabShapeEditor(element);
    // Floor, Toposolid and RoofBase each expose their own GetSlabShapeEditor; any other element
    // type yields null.
    if (element is Floor floor)
    {
      shapeEditor = floor.GetSlabShapeEditor();
    }
    else
    {
      if (element is Toposolid toposolid)
        return toposolid.GetSlabShapeEditor();
      if (element is RoofBase roofBase)
        return roofBase.GetSlabShapeEditor();
    }
    return shapeEditor;
  }

  /// <summary>
  /// Get a slab shape editor from a picked element. Along with starting the shape editor.
  /// </summary>
  public static SlabShapeEditor GetSlabShapeEditorFromPickedElement(
    Document doc,
    Element pickedElement,
    bool initializeShapeEditor = false)
  {
    SlabShapeEditor shapeEditor = (SlabShapeEditor) null;
    if (initializeShapeEditor)
      SolidBL.InitializeSlabShapeEditor(pickedElement);
    if (pickedElement is Floor floor)
    {
      shapeEditor = floor.GetSlabShapeEditor();
    }
    else
    {
      if (pickedElement is Toposolid toposolid)
        return toposolid.GetSlabShapeEditor();
      if (pickedElement is RoofBase roofBase)
        return roofBase.GetSlabShapeEditor();
    }
    return shapeEditor;
  }

  /// <summary>
  /// Enables shape editing only when the host has no modifiable vertices yet; otherwise it returns
  /// without opening a transaction. The element must be a Floor, Toposolid or RoofBase, because for
  /// any other type the editor stays null.
  /// </summary>
  private static void InitializeSlabShapeEditor(Element pickedElement)
  {
    SlabShapeEditor slabShapeEditor = (SlabShapeEditor) null;
    if (pickedElement is Floor floor)
      slabShapeEditor = floor.GetSlabShapeEditor();
    else if (pickedElement is Toposolid toposolid)
      slabShapeEditor = toposolid.GetSlabShapeEditor();
    else if (pickedElement is RoofBase)
      slabShapeEditor = ((RoofBase) pickedElement).GetSlabShapeEditor();
    // 1 when at least one modifiable vertex exists, which is taken to mean editing is already
    // enabled.
    int num = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where<SlabShapeVertex>((Func<SlabShapeVertex, bool>) (v => v.HasModifiableSubElement)).ToList<SlabShapeVertex>().Any<SlabShapeVertex>() ? 1 : 0;
    if (num != 0)
      return;
    using (Transaction transaction = new Transaction(pickedElement.Document))
    {
      transaction.Start("Main_StartElementEditor");
      // Enable runs inside its own transaction, and WindowHandler.CancelSelection is called before
      // the commit.
      slabShapeEditor.Enable();
      WindowHandler.CancelSelection();
      transaction.Commit();
    }
  }
}
