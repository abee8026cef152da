/*
 * Reacts to Revit model changes and builds, splits and slices topography surfaces. When Revit
 * reports a change and no central sync is running, DocumentUpdater2 uses DocumentValidator to
 * check that the changed document matches RevitSession.Document by building-level IFC GUID, and
 * only then requests a refresh. TopographyBuilder2 creates a surface from points or cuts one in
 * two at the mean X of its points. It uses SliceMesh to find where the surface mesh crosses the
 * cutting plane, so both halves share those points. RegistryLauncher scans LocalMachine registry
 * subkeys for one whose two values match expected strings and starts a process built from a third
 * value.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Revit updater whose Execute does no geometry work itself; it only forwards a refresh request
/// when the changed document is the session's document.
/// </summary>
internal sealed class DocumentUpdater2 : IUpdater
{
    /// <summary>
    /// Static and shared by every instance: each constructor call overwrites it, so GetUpdaterId
    /// returns the id built by the most recent instance.
    /// </summary>
    public static UpdaterId Id;

    public DocumentUpdater2(Document document)
    {
        // The id pairs the running add-in's id with a fixed GUID; registering a second updater
        // with the same pair in one session would clash.
        Id = new UpdaterId(document.Application.ActiveAddInId, IdentifierGuids.PointCloudPanelGuid);
    }

    public static readonly string Name = ResourceStrings.ok(1498860372);

    public string GetAdditionalInformation()
    {
        return ResourceStrings.ok(1498860217);
    }

    /// <summary>
    /// MassingAndSite places this updater among site-related updaters in Revit's execution order.
    /// </summary>
    public ChangePriority GetChangePriority()
    {
        return ChangePriority.MassingAndSite;
    }

    public UpdaterId GetUpdaterId()
    {
        return Id;
    }

    public string GetUpdaterName()
    {
        return Name;
    }

    void IUpdater.Execute(UpdaterData data)
    {
        // Changes that arrive while a central synchronization is in progress are ignored, so
        // syncing does not trigger refreshes.
        if (CentralSyncTracker.IsSynchronizing)
        {
            return;
        }

        // False for a null or invalid document, an invalid session document, or a document from
        // another project, so edits in other open documents never raise the refresh.
        bool isValid = DocumentValidator.IsDocumentValid(data.GetDocument());

        if (isValid)
        {
            RevitSession.SetExternalRequest(RefreshHandler.RefreshEvent.Raise());
        }
    }
}

internal static class TopographyBuilder2
{
    /// <summary>
    /// Returns the new surface, or null if starting the transaction or creating the surface throws;
    /// the exception is swallowed and the transaction is disposed without commit, which rolls it
    /// back.
    /// </summary>
    public static Element CreateSurface(Document document, List<XYZ> points)
    {
        TopographySurface surface = null;

        try
        {
            Transaction transaction = new Transaction(document);

            try
            {
                transaction.Start(ResourceStrings.ok(1498863511));

                surface = TopographySurface.Create(document, points);

                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }
        catch (System.Exception)
        {
        }

        Element result = surface;

        return result;
    }

    /// <summary>
    /// Cuts the surface with the plane x = mean X of its points, deletes it and rebuilds up to two
    /// surfaces from the points on each side plus the slice points. The result holds 0 to 2
    /// elements.
    /// </summary>
    public static List<Element> SplitSurface(TopographySurface surface)
    {
        Document document = surface.Document;

        List<XYZ> points = surface.GetPoints().ToList();

        var averageX = points.Average(point => point.X);

        // With points at X = 0, 2 and 10, averageX is 4, so the plane is x = 4 with normal +X.
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisX, new XYZ(averageX, 0, 0));

        // Takes the first Mesh in the surface geometry; SliceMesh dereferences it, so a surface
        // without a mesh fails here before anything is deleted.
        var mesh = surface.get_Geometry(new Options
        {
            ComputeReferences = true,

            IncludeNonVisibleObjects = true
        }).OfType<Mesh>().FirstOrDefault();

        var sliceLoops = SliceMesh(mesh, plane);

        // Collects the start point of each slice line and removes points equal after rounding to 9
        // digits.
        var slicePoints = GeometryExtensions.DistinctRounded(sliceLoops.SelectMany(loop => loop.Select(curve => curve.GetEndPoint(0))).ToList(), 9);

        // Points lying exactly at averageX satisfy both filters and go into both halves; the slice
        // points are added to both, so the two new surfaces share the cut edge.
        var firstPoints = points.Where(point => point.X <= averageX).ToList();

        firstPoints.AddRange(slicePoints);

        firstPoints = GeometryExtensions.DistinctRounded(firstPoints, 9);

        var secondPoints = points.Where(point => point.X >= averageX).ToList();

        secondPoints.AddRange(slicePoints);

        secondPoints = GeometryExtensions.DistinctRounded(secondPoints, 9);

        // The original surface is deleted before the new ones are built; all steps share one
        // transaction group, so if creation fails the deletion is rolled back as well.
        List<Element> surfaces = new List<Element>();

        TransactionGroup splitGroup = new TransactionGroup(document);

        try
        {
            // The group wraps the delete and both creations. Assimilate merges them into one undo
            // step. If anything throws first, disposing the started group rolls everything back.
            splitGroup.Start(ResourceStrings.ok(1498863607));

            Transaction deleteTransaction = new Transaction(document);

            try
            {
                deleteTransaction.Start(ResourceStrings.ok(1498863607));

                document.Delete(surface.Id);

                deleteTransaction.Commit();
            }
            finally
            {
                deleteTransaction.Dispose();
            }

            var pointSets = new List<List<XYZ>>
            {
                firstPoints,

                secondPoints
            };

            foreach (var pointSet in pointSets)
            {
                bool hasEnoughPoints;

                // TopographySurface.Create needs at least three points, so a side with fewer is
                // skipped and the result has fewer surfaces.
                hasEnoughPoints = pointSet.Count >= 3;

                if (hasEnoughPoints)
                {
                    Transaction createTransaction = new Transaction(document);

                    try
                    {
                        createTransaction.Start(ResourceStrings.ok(1498863582));

                        TopographySurface created;

                        created = TopographySurface.Create(document, pointSet);

                        surfaces.Add(created);

                        createTransaction.Commit();
                    }
                    finally
                    {
                        createTransaction.Dispose();
                    }
                }
            }

            splitGroup.Assimilate();
        }
        finally
        {
            splitGroup.Dispose();
        }

        return surfaces;
    }

    /// <summary>
    /// Finds the points where mesh edges strictly cross the plane, orders them along the plane and
    /// groups consecutive points into open polylines. A group breaks wherever the gap between two
    /// neighbours falls outside every crossed triangle in plan.
    /// </summary>
    public static List<CurveLoop> SliceMesh(Mesh mesh, Plane plane)
    {
        List<XYZ> points;

        int index;

        List<List<XYZ>> segments;

        int current, edgeIndex;

        CurveLoop loop;

        List<CurveLoop> loops;

        XYZ step;

        System.Collections.Concurrent.ConcurrentBag<XYZ> hits;

        hits = new System.Collections.Concurrent.ConcurrentBag<XYZ>();

        System.Collections.Concurrent.ConcurrentBag<MeshTriangle> crossedTriangles;

        crossedTriangles = new System.Collections.Concurrent.ConcurrentBag<MeshTriangle>();

        // The loop runs sequentially, so the concurrent bags are only used as collections here.
        for (int triangleIndex = 0; triangleIndex < mesh.NumTriangles; triangleIndex++)
        {
            var meshTriangle = mesh.get_Triangle(triangleIndex);

            var edges = new XYZ[][]
            {
                new XYZ[] { meshTriangle.get_Vertex(0), meshTriangle.get_Vertex(1) },

                new XYZ[] { meshTriangle.get_Vertex(1), meshTriangle.get_Vertex(2) },

                new XYZ[] { meshTriangle.get_Vertex(2), meshTriangle.get_Vertex(0) },
            };

            foreach (var edge in edges)
            {
                var startDistance = plane.Normal.DotProduct(edge[0].Subtract(plane.Origin));

                var endDistance = plane.Normal.DotProduct(edge[1].Subtract(plane.Origin));

                // A strictly negative product means the endpoints lie on opposite sides. An
                // endpoint exactly on the plane gives zero and is not counted, and this also
                // guarantees the direction passed below is not parallel to the plane.
                if (startDistance * endDistance < 0)
                {
                    var hit = IntersectRayWithPlane(edge[0], edge[1].Subtract(edge[0]), plane);

                    hits.Add(hit);

                    // A triangle with two crossing edges is added twice, which does not change the
                    // Any test later.
                    crossedTriangles.Add(meshTriangle);
                }
            }
        }

        List<MeshTriangle> triangles;

        triangles = crossedTriangles.ToList();

        // Edges shared by adjacent triangles produce the same hit twice; grouping by exact X, Y, Z
        // keeps one of them. Hits that differ by rounding error both survive until the tolerance
        // pass below.
        points = hits.ToList().GroupBy(point => new Triple<double, double, double>(point.X, point.Y, point.Z)).Select(group => group.First()).ToList();

        Line sliceLine;

        sliceLine = Line.CreateUnbound(plane.Origin, plane.XVec);

        // Sorting by parameter on an unbound line through the plane origin along XVec puts the
        // hits in order across the cut.
        points = points.OrderBy(point => sliceLine.Project(point).Parameter).ToList();

        // Z is dropped for the inside test because the triangle test works in plan; the
        // resulting loops keep the elevations of the hits.
        var planPoints = points.Select(point => GeometryExtensions.WithZ(point, 0)).ToList();

        segments = new List<List<XYZ>>
        {
            new List<XYZ>()
        };

        for (index = 0; index < points.Count; index++)
        {
            bool isLast;

            isLast = index.Equals(points.Count - 1);

            if (isLast)
            {
                segments.Last().Add(points[index]);
            }
            else
            {
                // The midpoint of the plan gap is tested against the crossed triangles. If no
                // triangle contains it, the gap leaves the surface.
                step = planPoints[index + 1].Subtract(planPoints[index]);

                XYZ midpoint = planPoints[index].Add(step.Normalize() * step.GetLength() / 2);

                var insideMesh = triangles.Any(triangle => IsInsideTriangle(midpoint, triangle));

                bool outside;

                outside = !insideMesh;

                // When the gap is outside, the current point closes the current segment and a new
                // one starts. For points A, B, C with the B–C midpoint outside, the segments are
                // [A, B] and [C].
                if (outside)
                {
                    segments.Last().Add(points[index]);
                    segments.Add(new List<XYZ>());
                }
                else
                {
                    segments.Last().Add(points[index]);
                }
            }
        }

        loops = new List<CurveLoop>();

        bool isWrap;

        int next;

        foreach (var segment in segments)
        {
            // Removes points closer than the tolerance to their successor, comparing the last
            // point with the first. A one-point segment compares the point with itself at distance
            // 0, removes it and ends empty.
            current = 0;

            while (current < segment.Count)
            {
                isWrap = current.Equals(segment.Count - 1);

                next = isWrap ? 0 : current + 1;

                var distance = segment[current].DistanceTo(segment[next]);

                bool farEnough;

                farEnough = distance >= ToleranceConstants.Tolerance;

                if (farEnough)
                {
                    current++;
                }
                else
                {
                    segment.RemoveAt(next);
                }
            }

            loop = new CurveLoop();

            for (edgeIndex = 0; edgeIndex < segment.Count; edgeIndex++)
            {
                bool isLastPoint;

                isLastPoint = edgeIndex.Equals(segment.Count - 1);

                // Only consecutive points are joined, so each loop is an open chain with no
                // closing line.
                if (!isLastPoint)
                {
                    try
                    {
                        Line line;

                        // Line.CreateBound throws for points too close together; such lines are
                        // skipped rather than ending the slice.
                        line = Line.CreateBound(segment[edgeIndex], segment[edgeIndex + 1]);

                        loop.Append(line);
                    }
                    catch
                    {
                    }
                }
            }

            bool hasCurves;

            // Segments left with no lines are dropped, so a lone point never becomes a loop.
            hasCurves = loop.Any();

            if (hasCurves)
            {
                loops.Add(loop);
            }
        }

        return loops;
    }

    /// <summary>
    /// Barycentric test in plan: Z is zeroed, u weights edge v0→v2 and v weights v0→v1. The point
    /// is inside, edges included, when u ≥ 0, v ≥ 0 and u + v ≤ 1. For triangle (0,0), (1,0), (0,1)
    /// and point (0.25, 0.25), u = v = 0.25 and the sum is 0.5, so it is inside.
    /// </summary>
    private static bool IsInsideTriangle(XYZ point, MeshTriangle triangle)
    {
        point = GeometryExtensions.WithZ(point, 0);

        var vertex0 = GeometryExtensions.WithZ(triangle.get_Vertex(0), 0);

        var vertex1 = GeometryExtensions.WithZ(triangle.get_Vertex(1), 0);

        var vertex2 = GeometryExtensions.WithZ(triangle.get_Vertex(2), 0);

        var edgeA = vertex2.Subtract(vertex0);

        var edgeB = vertex1.Subtract(vertex0);

        var toPoint = point.Subtract(vertex0);

        var dotAA = edgeA.DotProduct(edgeA);

        var dotAB = edgeA.DotProduct(edgeB);

        var dotAP = edgeA.DotProduct(toPoint);

        var dotBB = edgeB.DotProduct(edgeB);

        var dotBP = edgeB.DotProduct(toPoint);

        var inverseDenominator = 1 / (dotAA * dotBB - dotAB * dotAB);

        var u = (dotBB * dotAP - dotAB * dotBP) * inverseDenominator;

        var v = (dotAA * dotBP - dotAB * dotAP) * inverseDenominator;

        bool inside = u >= 0 && v >= 0 && u + v <= 1;

        return inside;
    }

    private static XYZ IntersectRayWithPlane(XYZ origin, XYZ direction, Plane plane)
    {
        // t = ((planeOrigin − origin)·n) / (direction·n). For origin (0,0,0), direction (2,0,0)
        // and plane x = 1, t = 1/2 and the result is (1,0,0), the point on the segment where it
        // meets the plane.
        double distance = plane.Origin.Subtract(origin).DotProduct(plane.Normal) / direction.DotProduct(plane.Normal);

        XYZ intersection = (distance * direction).Add(origin);

        return intersection;
    }
}

internal static class RegistryLauncher
{
    /// <summary>
    /// Does nothing if the root key is absent. Otherwise it starts a process for the first subkey
    /// whose two checked values equal the expected strings, then stops searching.
    /// </summary>
    public static void LaunchInstalledApp()
    {
        Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ResourceStrings.ok(1498858254));

        System.Diagnostics.Process process;

        string installValue;

        bool rootMissing = rootKey == null;

        if (!rootMissing)
        {
            foreach (string subKeyName in rootKey.GetSubKeyNames())
            {
                Microsoft.Win32.RegistryKey subKey = rootKey.OpenSubKey(subKeyName);

                bool subKeyMissing = subKey == null;

                if (subKeyMissing)
                {
                    continue;
                }

                // Convert.ToString turns a missing value into an empty string, so an absent value
                // reads as a mismatch instead of throwing.
                string firstValue = System.Convert.ToString(subKey.GetValue(ResourceStrings.ok(1498858325)));

                bool firstMismatch = !firstValue.Equals(ResourceStrings.ok(1498864173));

                if (firstMismatch)
                {
                    continue;
                }

                string secondValue = System.Convert.ToString(subKey.GetValue(ResourceStrings.ok(1498858151)));

                bool secondMismatch = !secondValue.Equals(ResourceStrings.ok(1498858167));

                if (secondMismatch)
                {
                    continue;
                }

                installValue = System.Convert.ToString(subKey.GetValue(ResourceStrings.ok(1498858127)));

                // Keeps the value from the first occurrence of the marker text onward; the value
                // must contain the marker, since IndexOf returns -1 otherwise and Substring
                // throws.
                string target = installValue.Substring(installValue.IndexOf(ResourceStrings.ok(1498858213)));

                process = new System.Diagnostics.Process();

                process.StartInfo.FileName = ResourceStrings.ok(1498858221);

                process.StartInfo.Arguments = ResourceStrings.ok(1498858239) + target + ResourceStrings.ok(1498858185);

                process.Start();

                break;
            }
        }
    }
}

internal static class DocumentValidator
{
    /// <summary>
    /// True only when the active UI document and RevitSession.Document are both valid and share a
    /// building-level project GUID. Null at any step counts as invalid through GetValueOrDefault.
    /// </summary>
    public static bool IsUiDocumentValid(UIApplication application)
    {
        bool activeInvalid;

        bool? isValid = application.ActiveUIDocument?.Document?.IsValidObject;

        activeInvalid = !isValid.GetValueOrDefault();

        bool result;

        if (activeInvalid)
        {
            result = false;
        }
        else
        {
            isValid = RevitSession.Document?.IsValidObject;

            bool sessionInvalid = !isValid.GetValueOrDefault();

            if (sessionInvalid)
            {
                result = false;
            }
            else
            {
                bool same = IsSameProjectGuid(RevitSession.Document, application.ActiveUIDocument.Document);

                bool different = !same;

                if (different)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same checks as IsUiDocumentValid, but applied to a given document instead of the active UI
    /// document.
    /// </summary>
    public static bool IsDocumentValid(Document document)
    {
        bool documentInvalid;

        bool? isValid = document?.IsValidObject;

        documentInvalid = !isValid.GetValueOrDefault();

        bool result;

        if (documentInvalid)
        {
            result = false;
        }
        else
        {
            isValid = RevitSession.Document?.IsValidObject;

            bool sessionInvalid = !isValid.GetValueOrDefault();

            if (sessionInvalid)
            {
                result = false;
            }
            else
            {
                bool same = IsSameProjectGuid(RevitSession.Document, document);

                bool different = !same;

                if (different)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
        }

        return result;
    }

    public static bool IsSameProjectGuid(Document first, Document second)
    {
        string firstGuid;

        // Both GUID strings are lower-cased before comparing, so differences in letter case do not
        // count as different projects.
        firstGuid = Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(first, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Building).ToLower();

        string secondGuid;

        secondGuid = Autodesk.Revit.DB.IFC.ExporterIFCUtils.CreateProjectLevelGUID(second, Autodesk.Revit.DB.IFC.IFCProjectLevelGUIDType.Building).ToLower();

        bool same;

        same = firstGuid.Equals(secondGuid);

        return same;
    }
}
