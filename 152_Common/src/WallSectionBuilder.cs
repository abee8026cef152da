/*
 * Finds the two end sections of a wall or profile run and packages each as a LoopRecord. Faces are
 * collected from the given solids, and a reference curve is placed at each face's elevation and
 * intersected with it. The hits are ordered by parameter along the curve, and the faces at the
 * lowest and highest parameter become the two sections. BuildSections can also derive a
 * ground-level trim curve and a horizontal normal for each end face, and append them to the static
 * SegmentRegistry. The constructors run BuildSections at once, so Sections is filled on
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.IFC;
using WalEditorAdvanced;

internal sealed class WallSectionBuilder
{
	/// <summary>
	/// Holds the end sections: element 0 is the face hit first along the reference curve and
	/// element 1 the face hit last.
	/// </summary>
	public List<LoopRecord> Sections = new List<LoopRecord>();

    /// <summary>
    /// Static, so entries from every instance and every call accumulate here; this class only adds
    /// to it and never removes.
    /// </summary>
    public static List<GeometryState> SegmentRegistry = new List<GeometryState>();

    public WallSectionBuilder()
    {
    }

    /// <summary>
    /// Uses the solids that each segment reports through FindHostingSolids, merged into one list.
    /// </summary>
    public WallSectionBuilder(ProfileGroup mySettings, bool test_without_wall)
    {
        Sections = BuildSections(mySettings.Segments.SelectMany((WallGeometry segment) => segment.FindHostingSolids()).ToList(), mySettings, test_without_wall);
    }

    /// <summary>
    /// Passes false, so this path never adds to SegmentRegistry.
    /// </summary>
    public WallSectionBuilder(ProfileGroup mySettings, List<Solid> solids)
    {
        Sections = BuildSections(solids, mySettings, false);
    }

    public List<LoopRecord> BuildWallSections(List<Solid> allSolids, Wall w)
    {
        // Clone gives a separate copy of the wall's trimmed location curve, which ExtendCurve then
        // lengthens by 0.15.
        Curve wallTrimmedCurve = GeometryExtensions.ExtendCurve(ExporterIFCUtils.GetWallTrimmedCurve(w).Clone(), 0.15);
        List<Face> faces = RevitGeometry.GetFacesConcurrently(allSolids.SelectMany((Solid s) => s.Faces.Cast<Face>()).ToList().ToList());
        List<(double, XYZ, Face)> ordredInfos = new List<(double, XYZ, Face)>();
        foreach (Face item in faces)
        {
            double z = RevitGeometry.GetFaceElevation(item);
            Curve curve = GeometryExtensions.FlattenToElevation(wallTrimmedCurve.Clone(), z);
            // Only faces that the curve actually crosses (Overlap) are kept, and only the first
            // intersection's parameter and point are used.
            if (item.Intersect(curve, out IntersectionResultArray results) == SetComparisonResult.Overlap)
            {
                IntersectionResult intersectionResult = results.Cast<IntersectionResult>().First();
                ordredInfos.Add((intersectionResult.Parameter, GeometryExtensions.WithZ(intersectionResult.XYZPoint, 0.0), item));
                // The list is re-sorted after each add, so First and Last below are the faces with
                // the smallest and largest curve parameter.
                ordredInfos = ordredInfos.OrderBy(((double, XYZ, Face) x) => x.Item1).ToList();
            }
        }
        (double, XYZ, Face)[] extremesPoints = new(double, XYZ, Face)[2]
        {
            ordredInfos.First(),
            ordredInfos.Last()
        };
        // If no face was hit, First() throws InvalidOperationException. If exactly one face was
        // hit, both sections share that face.
        List<LoopRecord> profileSolids = extremesPoints.Select<(double, XYZ, Face), LoopRecord>(delegate((double, XYZ, Face) x)
        {
            Face item4 = x.Item3;
            return new LoopRecord
            {
                SourceFace = item4
            };
        }).ToList();
        for (int j = 0; j < profileSolids.Count; j++)
        {
            profileSolids[j].Orientation = j;
            // Only the first edge loop of the face is used.
            profileSolids[j].Loop = profileSolids[j].SourceFace.GetEdgesAsCurveLoops().First();
            // StartLength is the vertical span of the loop. EndLength is its shortest edge length.
            profileSolids[j].StartLength = MeasureLoopHeight(profileSolids[j].Loop);
            profileSolids[j].EndLength = profileSolids[j].Loop.Select((Curve c) => c.Length).Min((double d) => d);
        }
        return profileSolids;
    }

    public List<LoopRecord> BuildSections(List<Solid> allSolids, ProfileGroup mySettings, bool test_without_wall)
    {
        List<Face> faces = RevitGeometry.GetFacesConcurrently(allSolids.SelectMany((Solid s) => s.Faces.Cast<Face>()).ToList().ToList());
        List<(double, XYZ, Face)> ordredInfos = new List<(double, XYZ, Face)>();
        foreach (Face item in faces)
        {
            double z = RevitGeometry.GetFaceElevation(item);
            // Same search as BuildWallSections, but against the settings' inner fitted curve, with
            // no extension.
            Curve curve = GeometryExtensions.FlattenToElevation(mySettings.Inner.FittedCurve.Clone(), z);
            if (item.Intersect(curve, out IntersectionResultArray results) == SetComparisonResult.Overlap)
            {
                IntersectionResult intersectionResult = results.Cast<IntersectionResult>().First();
                ordredInfos.Add((intersectionResult.Parameter, GeometryExtensions.WithZ(intersectionResult.XYZPoint, 0.0), item));
                ordredInfos = ordredInfos.OrderBy(((double, XYZ, Face) x) => x.Item1).ToList();
            }
        }
        (double, XYZ, Face)[] extremesPoints = new(double, XYZ, Face)[2]
        {
            ordredInfos.First(),
            ordredInfos.Last()
        };
        List<LoopRecord> profileSolids = extremesPoints.Select<(double, XYZ, Face), LoopRecord>(delegate((double, XYZ, Face) x)
        {
            Face item3 = x.Item3;
            return new LoopRecord
            {
                SourceFace = item3
            };
        }).ToList();
        for (int i = 0; i < profileSolids.Count; i++)
        {
            profileSolids[i].Orientation = i;
            profileSolids[i].Loop = profileSolids[i].SourceFace.GetEdgesAsCurveLoops().First();
            profileSolids[i].StartLength = MeasureLoopHeight(profileSolids[i].Loop);
            profileSolids[i].EndLength = profileSolids[i].Loop.Select((Curve c) => c.Length).Min((double d) => d);
            if (test_without_wall)
            {
                // The first attempt cuts the face with a horizontal plane at mid-height. If that
                // yields no curve, the fallbacks below pick an edge instead.
                Curve curve2 = FindTrimCurve(profileSolids[i].SourceFace);
                if (curve2 == null)
                {
                    List<Curve> edgesAsCurveLoops = profileSolids[i].Loop.ToList();
                    // Horizontal straight edges have a direction Z of exactly 0. The rest are
                    // ordered by chord length, shortest first.
                    List<Curve> list = edgesAsCurveLoops.Where((Curve _) => _ is Line).Cast<Line>().Where((Line l) => l.Direction.Z == 0.0).Cast<Curve>()
                        .ToList();
                    List<Curve> edgesNotHorizontal = edgesAsCurveLoops.Except(list).OrderBy((Curve _) => _.GetEndPoint(0).DistanceTo(_.GetEndPoint(1))).ToList();
                    foreach (Curve item2 in edgesNotHorizontal)
                    {
                        List<XYZ> points = item2.Tessellate().ToList();
                        // A non-straight edge whose tessellated points all share one Z within
                        // 1e-9, such as a level arc, is flat already and only needs dropping to
                        // the ground.
                        if (points.All((XYZ PT) => Math.Abs(PT.Z - points.First().Z) < 1E-09))
                        {
                            curve2 = GeometryExtensions.FlattenToGround(item2);
                            break;
                        }
                    }
                    if (curve2 == null)
                    {
                        Curve curve3 = null;
                        // Edge choice: one that starts at parameter exactly 0, else one that ends
                        // at parameter 0, else the shortest. First() throws if every edge was
                        // horizontal.
                        if (edgesNotHorizontal.Any((Curve x) => x.GetEndPointParameter(0).Equals(0.0)))
                        {
                            curve3 = edgesNotHorizontal.First((Curve _) => _.GetEndPointParameter(0).Equals(0.0));
                        }
                        else if (edgesNotHorizontal.Any((Curve x) => x.GetEndPointParameter(1).Equals(0.0)))
                        {
                            curve3 = edgesNotHorizontal.First((Curve _) => _.GetEndPointParameter(1).Equals(0.0));
                        }
                        else
                        {
                            curve3 = edgesNotHorizontal.First();
                        }
                        // The document comes from the first segment's wall, so Segments must not
                        // be empty.
                        Document document = mySettings.Segments.First().Wall.Document;
                        // ProjectCurveToPlan runs inside a transaction that is always rolled back,
                        // so nothing it does stays in the model.
                        using (Transaction transaction = new Transaction(document))
                        {
                            transaction.Start(Strings.Get(1198407609));
                            Curve curve4 = GeometryExtensions.ProjectCurveToPlan(curve3, document);
                            if (curve4 != null)
                            {
                                curve2 = curve4;
                            }
                            else
                            {
                                try
                                {
                                    // Fits an open Hermite spline through the tessellated points.
                                    // If creation throws, a straight line joins the edge's
                                    // endpoints at Z 0.
                                    curve2 = HermiteSpline.Create(curve3.Tessellate(), false);
                                }
                                catch
                                {
                                    curve2 = Line.CreateBound(GeometryExtensions.WithZ(curve3.GetEndPoint(0), 0.0), GeometryExtensions.WithZ(curve3.GetEndPoint(1), 0.0));
                                }
                            }
                            transaction.RollBack();
                        }
                    }
                }
                XYZ xYZ = new XYZ();
                if (profileSolids[i].SourceFace is PlanarFace)
                {
                    // For a planar face, the normal is taken with its Z removed and rescaled to
                    // unit length, giving a horizontal direction.
                    xYZ = GeometryExtensions.WithZ((profileSolids[i].SourceFace as PlanarFace).FaceNormal, 0.0).Normalize();
                }
                else
                {
                    UV uV = null;
                    if (curve2 != null)
                    {
                        // For a curved face, the normal is measured where the trim curve's
                        // midpoint projects onto the face. If the projection fails, the face's UV
                        // centre is used instead.
                        XYZ o = curve2.Evaluate(0.5, normalized: true);
                        IntersectionResult intersectionResult2 = profileSolids[i].SourceFace.Project(o);
                        if (intersectionResult2 != null)
                        {
                            uV = GeometryExtensions.CopyUV(intersectionResult2.UVPoint);
                        }
                    }
                    if (uV == null)
                    {
                        uV = GetFaceCenterUV(profileSolids[i].SourceFace);
                    }
                    xYZ = GeometryExtensions.WithZ(profileSolids[i].SourceFace.ComputeNormal(uV), 0.0).Normalize();
                }
                // Point holds the horizontal normal direction, not a location. CurveIndex is 0 or
                // 1, matching Orientation.
                GeometryState geometryState = new GeometryState
                {
                    PointIndex = mySettings.Index,
                    CurveIndex = i,
                    Point = xYZ,
                    Curve = curve2
                };
                SegmentRegistry.Add(geometryState);
            }
        }
        return profileSolids;
    }

    public Curve FindTrimCurve(Face f)
    {
        // Straight edges of positive length from the face's first loop, measured against the
        // longest one.
        List<Line> lines = f.GetEdgesAsCurveLoops().First().Where((Curve _) => _ is Line)
            .Cast<Line>()
            .Where((Line l) => l.Length > 0.0)
            .ToList();
        Line seamEdge = (from x in lines
            orderby x.Length
            select x).Last();
        // Keeps edges as long as the longest one, within 1e-6, and parallel or antiparallel to it
        // (zero cross product).
        lines = lines.Where((Line l) => Math.Abs(l.Length - seamEdge.Length) < 1E-06).ToList();
        lines = lines.Where((Line l) => l.Direction.CrossProduct(seamEdge.Direction).IsZeroLength()).ToList();
        List<XYZ> points = (from PT in lines.SelectMany((Line l) => l.Tessellate())
            orderby PT.Z
            select PT).ToList();
        // Mid-height of those edges: if their points span Z 2 to Z 12, height is 7.
        double height = (points.Last().Z + points.First().Z) / 2.0;
        List<XYZ> list = new List<XYZ>();
        foreach (CurveLoop current in f.GetEdgesAsCurveLoops())
        {
            List<XYZ> list2 = current.Select((Curve s) => s.GetEndPoint(0)).ToList();
            list.AddRange(list2);
        }
        // A rectangle is built from the XY bounds of all loop start points, padded by 1 on every
        // side, so it covers the face in plan.
        double num = list.Min((XYZ s) => s.X) - 1.0;
        double num2 = list.Max((XYZ s) => s.X) + 1.0;
        double num3 = list.Min((XYZ s) => s.Y) - 1.0;
        double num4 = list.Max((XYZ s) => s.Y) + 1.0;
        XYZ corner1 = new XYZ(num, num3, height);
        XYZ corner2 = new XYZ(num, num4, height);
        XYZ corner3 = new XYZ(num2, num4, height);
        XYZ corner4 = new XYZ(num2, num3, height);
        TessellatedFace tessellatedFace = new TessellatedFace(new List<XYZ> { corner1, corner2, corner3, corner4 }, ElementId.InvalidElementId);
        Face face = null;
        TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder
        {
            Fallback = TessellatedShapeBuilderFallback.Salvage,
            Target = TessellatedShapeBuilderTarget.Solid
        };
        // A single quad built with Salvage fallback may not come out as a Solid. In that case face
        // stays null and the method returns null.
        tessellatedShapeBuilder.OpenConnectedFaceSet(true);
        tessellatedShapeBuilder.AddFace(tessellatedFace);
        tessellatedShapeBuilder.CloseConnectedFaceSet();
        tessellatedShapeBuilder.Build();
        TessellatedShapeBuilderResult tessellatedShapeBuilderResult = tessellatedShapeBuilder.GetBuildResult();
        if (tessellatedShapeBuilderResult.Outcome != TessellatedShapeBuilderOutcome.Nothing)
        {
            Solid solid = tessellatedShapeBuilderResult.GetGeometricalObjects().Where((GeometryObject s) => s is Solid).Cast<Solid>()
                .FirstOrDefault();
            if (solid != null)
            {
                face = solid.Faces.Cast<Face>().FirstOrDefault();
            }
        }
        if (face == null)
        {
            return null;
        }
        // Cutting the horizontal rectangle with the face gives the face's section at mid-height.
        // Only an Intersecting result is flattened; otherwise the out curve is returned as Revit
        // set it.
        if (face.Intersect(f, out Curve curve) == FaceIntersectionFaceResult.Intersecting)
        {
            curve = GeometryExtensions.FlattenToGround(curve);
        }
        return curve;
    }

    public double MeasureLoopHeight(CurveLoop c)
    {
        // End point 1 of each curve covers every vertex of a closed loop. The Y ordering has no
        // effect on the result.
        List<XYZ> list = c.Select((Curve s) => s.GetEndPoint(1)).OrderBy((XYZ p) => p.Y).ToList();
        // Example: vertices at Z 0, 0, 3 and 3 give 3.
        double num = Math.Abs(list.Max((XYZ s) => s.Z) - list.Min((XYZ s) => s.Z));
        return num;
    }

    public UV GetFaceCenterUV(Face f)
    {
        BoundingBoxUV boundingBoxUV = f.GetBoundingBox();
        // Midpoint of the UV bounding box: Min (0,0) and Max (4,2) give (2,1).
        UV result = boundingBoxUV.Min.Add(boundingBoxUV.Max).Multiply(0.5);
        return result;
    }
}
