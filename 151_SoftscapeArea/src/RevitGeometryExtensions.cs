/*
 * Extension helpers for Revit geometry. They convert between curve containers and flatten curve
 * loops into cleaned polylines at a given height. They also offset Clipper paths, turn Revit
 * meshes into g3 meshes, merge bounding boxes, and set a non-public DirectShapeOptions property
 * through reflection. For host objects, they detect cutting elements and read sketch profiles.
 * They also rebuild top-face outlines: solid edges that border exactly one top face become curves,
 * and CurveLoopBuilder joins these into loops. Most methods swallow exceptions and return an empty
 * list, null, false or their input, so callers must expect empty results.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Clipper2Lib;
using g3;

internal static class RevitGeometryExtensions
{
    /// <summary>
    /// A CurveArray whose curves cannot be appended in sequence is dropped without notice. The
    /// result can therefore hold fewer loops than the input.
    /// </summary>
    public static List<CurveLoop> ToCurveLoops(this CurveArrArray self)
    {
        var curveLoops = new List<CurveLoop>();

        foreach (CurveArray preCurveLoop in self)
        {
            try
            {
                var curveLoop = new CurveLoop();

                foreach (Curve curve in preCurveLoop) curveLoop.Append(curve);

                curveLoops.Add(curveLoop);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return curveLoops;
    }

    public static CurveArray ToCurveArray(this CurveLoop self)
    {
        var curveArray = new CurveArray();
        foreach (var line in self) curveArray.Append(line);

        return curveArray;
    }


    /// <summary>
    /// Works on a copy and treats the points as a closed ring, with the last point compared to the
    /// first. When a point's successor is closer than scale, the successor is removed and the same
    /// point is checked again. Example with scale 0.0026: (0,0), (0.001,0), (1,0) loses (0.001,0).
    /// </summary>
    public static List<XYZ> RemoveClosePoints(this IEnumerable<XYZ> self, double scale)
    {
        var selfList = self.ToList();

        // Is always one point to much, because only the start point of a line is relevant (nothing more as the end point of the line).

        int i = 0;
        while (i < selfList.Count)
        {
            var iNext = i.Equals(selfList.Count - 1) ? 0 : i + 1;
            if (selfList[i].DistanceTo(selfList[iNext]) < scale) selfList.RemoveAt(iNext);
            else i++;
        }

        return selfList;
    }


    /// <summary>
    /// Parses one of two element ids depending on isPrimary, resolves it to a line style through
    /// SketchHelpers.FindLineStyle, and assigns that style to every curve.
    /// </summary>
    public static void ApplyGraphicsStyle(this IEnumerable<Curve> self, Document document, bool isPrimary)
    {
        var styleId = ElementId.Parse(ResourceStrings.ahr(-1037884764));
        if (!isPrimary) styleId = ElementId.Parse(ResourceStrings.ahr(-1037884779));

        var lineStyleId = SketchHelpers.FindLineStyle(document, styleId);

        foreach (var curve in self) curve.SetGraphicsStyleId(lineStyleId);
    }


    /// <summary>
    /// The path is scaled by 100000 because Clipper64 offsets integer coordinates, so a precision
    /// of 0.01 becomes a delta of 1000 units. The result uses miter joins with limit 2, is
    /// simplified at 1e-6, and is scaled back. The path with the highest signed area is kept. The
    /// input comes back when the offset yields nothing or throws.
    /// </summary>
    public static PathD OffsetPath(this PathD self, double precision)
    {
        try
        {
            double scaleFactor = 100000;

            var path64 = Clipper2Lib.Clipper.ScalePath64(self, scaleFactor);

            var offset = new ClipperOffset(2.0, 0.0, false, false);
            offset.AddPath(path64, Clipper2Lib.JoinType.Miter, Clipper2Lib.EndType.Polygon);

            return Clipper2Lib.Clipper.ScalePathsD(Clipper2Lib.Clipper.SimplifyPaths(offset.Execute(precision * scaleFactor), 1e-6, false), 1d / scaleFactor).OrderByDescending(x => Clipper2Lib.Clipper.Area(x)).FirstOrDefault() ?? self;
        }
        catch (Exception)
        {
            // ignored
        }

        return self;
    }

    /// <summary>
    /// Returns null on any conversion failure, so callers must check the result.
    /// </summary>
    public static DMesh3 ToDMesh(this Mesh self)
    {
        try
        {
            var vertices = ConvertPoints(self);
            var triangles = ConvertTriangles(self);

            return DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(vertices, triangles);
        }
        catch { return null; }
    }


    private static IList<Vector3d> ConvertPoints(Mesh self)
    {
        return self.Vertices.Select(x => x.ToVector3d()).ToList();
    }

    private static IList<Index3i> ConvertTriangles(Mesh self)
    {
        // Reads each triangle by index from 0 to NumTriangles − 1, keeping their order so the
        // indices match ConvertPoints.
        return Enumerable.Range(0, self.NumTriangles).Select(self.get_Triangle).Select(x => x.ToIndex3i()).ToList();
    }


    public static Index3i ToIndex3i(this MeshTriangle self)
    {
        var vertices = Enumerable.Range(0, 3).Select(self.get_Index).ToList();
        return new Index3i((int)vertices[0], (int)vertices[1], (int)vertices[2]);
    }


    public static Vector3d ToVector3d(this XYZ self)
    {
        return new Vector3d(self.X, self.Y, self.Z);
    }


    /// <summary>
    /// Does nothing before version 2021 or when the shape has no options. The property is set
    /// reflectively to 0 or 1. A transaction is started only when the document is not already
    /// modifiable, and it is committed only if it was started.
    /// </summary>
    public static void SetDirectShapeFlag(this DirectShape self, bool isEnabled)
    {
        if (int.Parse(self.Document.Application.VersionNumber) < 2021) return;

        var options = self.GetOptions();
        if (options is null) return;

        var property = typeof(DirectShapeOptions).GetProperty(ResourceStrings.ahr(-1037884798), BindingFlags.Instance | BindingFlags.NonPublic);

        var transaction = new Transaction(self.Document);
        if (!self.Document.IsModifiable) transaction.Start(ResourceStrings.ahr(-1037884821));

        try
        {
            property?.SetValue(options, Convert.ToInt32(isEnabled));
            self?.SetOptions(options);
        }
        catch (Exception)
        {
            // ignored
        }

        if (transaction.HasStarted()) transaction.Commit();
    }


    public static BoundingBoxXYZ GetCombinedBoundingBox(Document document, IList<Element> elements)
    {
        var activeView = document.ActiveView;

        return GetCombinedBoundingBoxInView(elements, activeView);
    }

    public static BoundingBoxXYZ GetCombinedBoundingBoxInView(IList<Element> elements, Autodesk.Revit.DB.View activeView)
    {
        // Aggregate has no seed, so the first non-null box is grown in place and returned. When no
        // element yields a box, it throws InvalidOperationException.
        return elements.Where(x => x is not null).Select(element => element.get_BoundingBox(activeView)).Where(y => y is not null).Aggregate((acc, x) =>
        {
            acc.Union(x);
            return acc;
        });
    }

    /// <summary>
    /// Widens Min and Max per component so they enclose the point.
    /// </summary>
    private static void Union(this BoundingBoxXYZ self, XYZ xyz)
    {
        self.Min = new XYZ(Math.Min(self.Min.X, xyz.X), Math.Min(self.Min.Y, xyz.Y), Math.Min(self.Min.Z, xyz.Z));
        self.Max = new XYZ(Math.Max(self.Max.X, xyz.X), Math.Max(self.Max.Y, xyz.Y), Math.Max(self.Max.Z, xyz.Z));
    }

    private static void Union(this BoundingBoxXYZ self, BoundingBoxXYZ b)
    {
        Union(self, b.Min);
        Union(self, b.Max);
    }


    /// <summary>
    /// Keeps only those of the edge's two faces whose stable representation is in the top-face set.
    /// An edge touching exactly one top face lies on the top outline and gives a curve that follows
    /// that face; any other edge gives null.
    /// </summary>
    private static Curve CreateCurveFollowingEdgeFace(Document document, Edge edge, HashSet<string> validFacesStableRepresentations)
    {
        var faces = Enumerable.Range(0, 2).Select(edge.GetFace).Where(x => validFacesStableRepresentations.Contains(x.Reference.ConvertToStableRepresentation(document))).ToList();

        return faces.Count.Equals(1) ? edge.AsCurveFollowingFace(faces.First()) : null;
    }


    /// <summary>
    /// Checks four sources: cutting solids, void instances, inserts and dependent Opening elements.
    /// It returns true if any of them is non-empty, and false if the checks throw.
    /// </summary>
    public static bool HasOpenings(this HostObject self)
    {
        try
        {
            var solidSolidCuttingIds = SolidSolidCutUtils.GetCuttingSolids(self);
            var instanceVoidCuttingIds = InstanceVoidCutUtils.GetCuttingVoidInstances(self);
            var inserts = self.FindInserts(true, true, true, true);
            var hostRemovalIds = self.GetDependentElements(new ElementClassFilter(typeof(Opening)));

            return solidSolidCuttingIds.Any() || instanceVoidCuttingIds.Any() || inserts.Any() || hostRemovalIds.Any();
        }
        catch (Exception)
        {
            // ignored
        }

        return false;
    }

    /// <summary>
    /// Uses the first dependent Sketch. It returns an empty list when there is none, when it is
    /// invalid, or when reading fails.
    /// </summary>
    public static List<CurveLoop> GetSketchProfile(this HostObject self)
    {
        try
        {
            var dependentSketchId = self.GetDependentElements(new ElementClassFilter(typeof(Sketch))).FirstOrDefault();

            if (dependentSketchId is null) return new List<CurveLoop>();

            if (self.Document.GetElement(dependentSketchId) is Sketch {IsValidObject: true} sketch) return sketch.Profile.ToCurveLoops();
        }
        catch (Exception)
        {
            // ignored
        }

        return new List<CurveLoop>();
    }

    public static List<CurveLoop> GetTopFaceLoops(this HostObject self)
    {
        try
        {
            // ComputeReferences is required so that edge faces carry References, which
            // CreateCurveFollowingEdgeFace turns into stable representations.
            var geometry = self.get_Geometry(new Options {ComputeReferences = true, IncludeNonVisibleObjects = true});
            var solid = geometry.Where(x => x is Solid).Cast<Solid>().Where(x => x.Volume > 0).FirstOrDefault();
            var topFaces = HostObjectUtils.GetTopFaces(self).ToList();
            var validFacesStableRepresentations =
                new HashSet<string>(topFaces.Select(x => x.ConvertToStableRepresentation(self.Document)));

            // Only loops that are non-empty, not counterclockwise about +Z and made of at least
            // three curves are kept.
            return solid is not null
                ? CurveLoopBuilder.BuildLoops(solid.Edges.Cast<Edge>().ToList().Select(x => CreateCurveFollowingEdgeFace(self.Document, x, validFacesStableRepresentations)).Where(curve => curve is not null).ToList(), false, null)
                    .Where(curveLoop => curveLoop.Any()).Where(x => !x.IsCounterclockwise(XYZ.BasisZ)).Where(curveLoop => curveLoop.Count() >= 3).ToList()
                : new List<CurveLoop>();
        }
        catch (Exception)
        {
            // ignored
        }

        return new List<CurveLoop>();
    }

    /// <summary>
    /// Despite its name, this flattens rather than offsets. It tessellates every curve and moves
    /// each point to zLevel. The shared end and start points of neighbouring curves then become
    /// near-duplicates, which RemoveClosePoints and the tolerance pass below remove.
    /// </summary>
    public static CurveLoop OffsetLoop(this CurveLoop self, double zLevel)
    {
        if (self?.Any() != true) return null;

        var points = self.SelectMany(x => x.Tessellate()).Select(x => x.WithZ(zLevel)).ToList().RemoveClosePoints(0.0026);

        for (int i = 0; i < points.Count;)
        {
            int nextIdx = i == points.Count - 1 ? 0 : i + 1;

            if (points[i].DistanceTo(points[nextIdx]) >= AppConfig.DefaultTolerance) { i++; }
            else { points.RemoveAt(nextIdx); }
        }

        // With exactly two points, the loop becomes the two lines A→B and B→A.
        if (points.Count < 2) return null;

        var lines = new List<Curve>();

        for (var i = 0; i < points.Count; i++)
        {
            int iNext = i.Equals(points.Count - 1) ? 0 : i + 1;

            // A segment that Line.CreateBound rejects is skipped, so the remaining lines may not
            // connect. CurveLoop.Create then fails and null is returned.
            try
            {
                var line = Line.CreateBound(points[i], points[iNext]);
                lines.Add(line);
            }
            catch
            {
                // Linie überspringen bei Fehler und nächste versuchen
                continue;
            }
        }

        if (CollectionChecks.HasItems(lines))
        {
            try
            {
                return CurveLoop.Create(lines);
            }
            catch
            {
                // Wenn die CurveLoop-Erstellung fehlschlägt, überspringen wir auch diese
                return null;
            }
        }

        return null;
    }

    public static XYZ WithZ(this XYZ self, double z)
    {
        return new XYZ(self.X, self.Y, z);
    }
}
