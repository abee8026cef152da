/*
 * Handles crease and vertex work on a Revit toposolid: a lock-free multicast event for vertex
 * changes, deleting the element, reading user-drawn creases as bound lines, and mapping crease
 * endpoints to slab-shape vertices or topo points. Topo points are looked up in the shared
 * _topoPointsCollector and, on a miss, built by _topoPointsFactory. Some paths register new points
 * in the collector and others only return them. Vertex queries run while a SlabShapeEditor from
 * InitPointsTree or GetSlabShapeEditor is open, and it is disposed when the method ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;

namespace UltimateTopographyEditTool.Common.DTO.TopoElementNS.ToposolidElementsNS;

internal partial class ToposolidElement : ITopoElement
{
    // The handlers of VerticesChanged, swapped in and out by its accessors.
    private Action<IList<XYZ>> ell;

    public event Action<IList<XYZ>> VerticesChanged
    {
        // Compare-and-swap loop: the combined delegate is published only if the field still holds
        // the snapshot it was built from; otherwise the loop retries with the value another thread
        // stored, so concurrent subscriptions are not lost.
        add
        {
            Action<IList<XYZ>> current = ell;
            Action<IList<XYZ>> previous;
            do
            {
                previous = current;
                Action<IList<XYZ>> combined = (Action<IList<XYZ>>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref ell, combined, previous);
            }
            while (current != previous);
        }
        // Same retry pattern with Delegate.Remove; removing the last handler leaves the field
        // null, and removing one never added leaves it unchanged.
        remove
        {
            Action<IList<XYZ>> current = ell;
            Action<IList<XYZ>> previous;
            do
            {
                previous = current;
                Action<IList<XYZ>> reduced = (Action<IList<XYZ>>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref ell, reduced, previous);
            }
            while (current != previous);
        }
    }

    public void DeleteElem(Document document)
    {
        // Returns before opening any transaction when the element is no longer valid.
        if (!IsElemValid())
            return;

        using Transaction transaction = new Transaction(document);
        // Document.Delete runs inside this transaction, and nothing is deleted until Commit.
        transaction.Start("Delete created elem");
        document.Delete(_id);
        transaction.Commit();
    }

    /// <summary>
    /// Picks one vertex per crease, preferring an interior one. A crease touching any vertex
    /// already picked is skipped. For example, with creases A–B (B interior) then B–C, the first
    /// picks B and the second is skipped, giving a single point.
    /// </summary>
    private IList<ITopoPoint> CollectPointsToDeleteFromCreases(IList<Line> creases)
    {
        List<ITopoPoint> result = new List<ITopoPoint>();
        using SlabShapeEditor editor = InitPointsTree();
        HashSet<SlabShapeVertex> vertices = new HashSet<SlabShapeVertex>();

        foreach (Line crease in creases)
        {
            IList<SlabShapeVertex> slabVertexesForLine = GetSlabVertexesForLine(crease);
            // Fewer than two matches means at least one crease endpoint has no slab vertex.
            if (slabVertexesForLine.Count != 2 ||
                slabVertexesForLine.Any(x => vertices.Contains(x))
               )
                continue;
            
            // When neither endpoint is interior, the start-point vertex is taken.
            SlabShapeVertex vertexToDelete = slabVertexesForLine.FirstOrDefault(x =>
                    x.VertexType == SlabShapeVertexType.Interior
                ) ??
                                             slabVertexesForLine.FirstOrDefault();

            vertices.Add(vertexToDelete);
        }

        // Results are new factory-built points at the vertex positions, not collector lookups.
        result = vertices.Select(x => _topoPointsFactory.GetTopoPoint(Document, x.Position)).ToList();

        return result;
    }

    #region helpers

    /// <summary>
    /// Checks the start (index 0) and end (index 1) points; unmatched endpoints are dropped, so the
    /// list holds zero to two vertices.
    /// </summary>
    private IList<SlabShapeVertex> GetSlabVertexesForLine(Line line)
    {
        IEnumerable<SlabShapeVertex> vertices =
            Enumerable
                .Range(0, 2)
                .Select(line.GetEndPoint)
                .Select(GetSlabVertex);

        return vertices.Where(x => x is not null).ToList();
    }

    private IList<Line> GetUserDefinedCreasesAsCurves()
    {
        using SlabShapeEditor se = _topoSolid.GetSlabShapeEditor();

        Enable(se);
        IEnumerable<SlabShapeCrease> slabShapeCreases = se.SlabShapeCreases.Cast<SlabShapeCrease>();
        // Only UserDrawn creases are kept; every other crease type is ignored.
        IEnumerable<SlabShapeCrease> userDefinedCreases = slabShapeCreases.Where(x => x.CreaseType.Equals(SlabShapeCreaseType.UserDrawn));
        IEnumerable<Curve> curves = userDefinedCreases.Select(s => s.GetCurve());
        IEnumerable<Autodesk.Revit.DB.Line> lines = curves.Where(x => x is not null)
            .Select(MakeLine)
            .Where(x => x is not null);

        return lines.ToList();
    }

    private Autodesk.Revit.DB.Line MakeLine(Curve curve)
    {
        List<XYZ> points = Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
        // Creases shorter than the short-curve tolerance yield null and are filtered out by the caller
        // rather than becoming degenerate lines.
        if (points[0].DistanceTo(points[1]) < _shortCurveTolerance)
            return null;
        return Autodesk.Revit.DB.Line.CreateBound(points[0], points[1]);
    }

    /// <summary>
    /// Creates topo points for points that are not collected yet
    /// </summary>
    /// <param name="points">points to initiate</param>
    private void CreateMissedTopoPoints(IList<XYZ> points)
    {
        using SlabShapeEditor editor = InitPointsTree();

        foreach (var point in points)
        {
            // A point that already has a slab vertex is skipped before the collector is consulted.
            if (GetSlabVertex(point) is not null)
                continue;

            if (_topoPointsCollector.GetTopoPointByPoint(point) is not null)
                continue;

            ITopoPoint topoPoint = _topoPointsFactory.GetTopoPoint(Document, point);

            // Registers the new point so later collector lookups for this position can find it.
            _topoPointsCollector.Add([topoPoint]);
        }
    }

    /// <summary>
    /// Unlike CreateMissedTopoPoints, this consults only the collector, not slab vertices, and
    /// creases without a curve are skipped.
    /// </summary>
    private void CheckAndCreateMissedTopoPointsFromNewCreases(IList<SlabShapeCrease> creases)
    {
        List<XYZ> points = creases.Select(s => s.GetCurve())
            .Where(x => x is not null)
            .SelectMany(GetEndPointsFromCurve)
            .ToList();

        foreach (XYZ xyz in points)
        {
            if (_topoPointsCollector.GetTopoPointByPoint(xyz) is not null)
                continue;

            ITopoPoint missedTopoPoint = _topoPointsFactory.GetTopoPoint(Document, xyz);

            _topoPointsCollector.Add([missedTopoPoint]);
        }
    }

    private IList<XYZ> GetEndPointsFromCurve(Curve curve)
    {
        return Enumerable.Range(0, 2).Select(curve.GetEndPoint).ToList();
    }
    #endregion

    private IList<ITopoPoint> GetOrCreateTopoPoints(IList<XYZ> points)
    {
        return points.Select(GetOrCreateTopoPoint).ToList();
    }

    /// <summary>
    /// On a collector miss the factory-built point is returned without being added to the
    /// collector, so a second call for the same position builds another one.
    /// </summary>
    private ITopoPoint GetOrCreateTopoPoint(XYZ xyz)
    {
        ITopoPoint topoPoint = GetTopoPointByPoint(xyz);

        topoPoint ??= CreateTopoPointFromPoint(xyz);

        return topoPoint;
    }

    private ITopoPoint CreateTopoPointFromPoint(XYZ xyz)
    {
        return _topoPointsFactory.GetTopoPoint(Document, xyz);
    }

    private ITopoPoint GetTopoPointByPoint(XYZ xyz)
    {
        return _topoPointsCollector.GetTopoPointByPoint(xyz);
    }
}
