/*
 * Wraps a chain of sketch curves as one loop, fixes their direction so that they run end to start
 * and counterclockwise, and holds a tree of nested loops. Point and loop containment tests build
 * an R-tree of the curves and pass it to GeomUtils. The Split methods replace a curve in place
 * with the pieces from ICurveSplitter, which keeps the chain order. TakeCurvesBetween relies on
 * that order to walk the list with wraparound. Tessellation yields one point per shared vertex,
 * which GetPreliminaryPoints wraps with its neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.CurveSplitterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;

internal class SketchLoop
{
    private readonly Document _doc;
    private readonly IRectangleCreator _rectangleCreator;
    private readonly double _shortCurveTolerance;
    private const double Step = 1;

    public IList<SketchCurve> SketchCurves { get; private set; }
    public IList<SketchLoop> NestedLoops { get; }

    public SketchLoop OuterLoop { get; set; }

    public SketchLoop(Document doc, IList<SketchCurve> sketchCurves)
    {
        _doc = doc;
        SketchCurves = sketchCurves;
        NestedLoops = new List<SketchLoop>();
        // Used by the border test as the distance limit for a point to count as lying on a curve.
        _shortCurveTolerance = _doc.Application.ShortCurveTolerance;
        _rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
        // Ordering runs in the constructor, so every loop is already oriented when it is created,
        // including loops made by Copy.
        OrderSketchCurves();
    }

    private RTree<Curve> CreateCurvesTree()
    {
        IRectangleCreator rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();
        IList<Curve> list = SketchCurves.Select(s => s.Curve).ToList();
        return rectangleCreator.GetTree(list);
    }

    private void OrderSketchCurves()
    {
        
        // With fewer than three curves the list is left as given; IsValid rejects such loops
        // anyway.
        if (SketchCurves.Count < 3)
        {
            return;
        }

        // Only direction is fixed here, not sequence: each curve is reversed when its start does
        // not touch its predecessor's end within 1e-6. The first curve sets the direction and is
        // never reversed in this pass.
        for (int i = 1; i < SketchCurves.Count; i += 1)
        {
            Curve prevCurve = SketchCurves[i - 1].Curve;
            Curve curve = SketchCurves[i].Curve;
            bool isCurveConnected = prevCurve.GetEndPoint(1).DistanceTo(curve.GetEndPoint(0)) < 1e-6;
            if (!isCurveConnected)
            {
                SketchCurves[i].ReverseCurve();
            }
        }

        // Once the chain is connected, a clockwise loop is flipped as a whole.
        bool isCounterClockwise = GeomUtils.IsCounterclockwise(SketchCurves.Select(s => s.Curve).ToList());
        if (isCounterClockwise)
        {
            return;
        }

        ReverseSketchCurves();
    }

    private void ReverseSketchCurves()
    {
        foreach (SketchCurve s in SketchCurves)
        {
            s.ReverseCurve();
        }

        // Reversing both the curves and the list keeps the chain connected: A→B, B→C becomes C→B,
        // B→A.
        SketchCurves = SketchCurves.Reverse().ToList();
    }

    public void AddToNested(IList<SketchLoop> loops)
    {
        foreach (SketchLoop sketchLoop in loops)
        {
            NestedLoops.Add(sketchLoop);
        }
    }

    public bool IsValid()
    {
        if (SketchCurves.Count < 3)
        {
            return false;
        }

        // The loop counts as closed when the first curve's start meets the last curve's end.
        return SketchCurves.First().Curve.GetEndPoint(0)
            .DistanceTo(SketchCurves.Last().Curve.GetEndPoint(1)) < 1e-6;
    }

    public bool Contains(SketchLoop sketchLoop)
    {
        // Majority vote over the midpoints of the other loop's first three curves. With two points
        // inside and one outside the result is true. A tie, such as zero points, gives false.
        List<bool> checkList = sketchLoop.GetCheckPoints(3).Select(IsPointInside).ToList();
        int count = checkList.Count(x => x);
        int countOut = checkList.Count(x => x == false);
        return count > countOut;
    }

    public bool IsPointInside(XYZ xyz)
    {
        // The tree is rebuilt from the current curves on every call, so it reflects any earlier
        // splits.
        RTree<Curve> tree = CreateCurvesTree();
        return GeomUtils.IsPointInsideBoundaries(xyz, tree);
    }

    private IList<XYZ> GetCheckPoints(int count)
    {
        return SketchCurves.Take(count).Select(s => s.GetMidPoint()).ToList();
    }

    public SketchLoop IsPointInsideRecursive(XYZ point)
    {
        if (!IsPointInside(point))
        {
            return null;
        }
        
        // Returns the deepest loop holding the point. The first nested loop that answers non-null
        // wins; otherwise this loop is returned.
        SketchLoop loop = NestedLoops.Select(x => x.IsPointInsideRecursive(point)).FirstOrDefault(x => x != null) ?? this;
        return loop;
    }

    public void RemoveNested(SketchLoop sketchLoop)
    {
        NestedLoops.Remove(sketchLoop);
    }

    public IList<ElementId> GetIds()
    {
        return SketchCurves.Select(s => s.Id).ToList();
    }
    public IList<Curve> GetCurves()
    {
        return SketchCurves.Select(s => s.Curve).ToList();
    }

    public IList<VisiblePoint> GetPreliminaryPoints()
    {
        var points = new List<VisiblePoint>();
        IList<XYZ> tess = TessellateCurves(TessellationMode.Line);
        VisiblePoint tempPoint;
        for (int i = 0; i < tess.Count; i += 1)
        {
            // Neighbour indices wrap around: the last point's next is index 0, and the first
            // point's previous is the last index.
            int j = i == tess.Count - 1 ? 0 : i + 1;
            int k = i == 0 ? tess.Count - 1 : i - 1;
            tempPoint = new VisiblePoint(tess[i], tess[k], tess[j], this);                   
            points.Add(tempPoint);
        }

        return points;
    }

    public IList<XYZ> TessellateCurves(TessellationMode tessMode)
    {
        // The last point of each curve is dropped because it equals the next curve's first point
        // on a closed chain, so each vertex appears once.
        return GetCurves().Select(s => TessellateCurve(s, tessMode)).SelectMany(s=>s.Take(s.Count-1)).ToList();
    }

    private IList<XYZ> TessellateCurve(Curve curve, TessellationMode tessMode)
    {
        // Only straight lines are resampled in Line mode; other curves use Revit's own
        // tessellation.
        if (curve is Line line && tessMode.Equals(TessellationMode.Line))
        {
            return TessellateLine(line);
        }

        return curve.Tessellate();
    }

    private IList<XYZ> TessellateLine(Line line)
    {
        // Lines shorter than one unit keep Revit's tessellation and are not resampled.
        if (line.Length < 1)
        {
            return line.Tessellate();
        }

        // Example: for length 2.5, count is 3 and step is about 0.833. The loop adds points at 0,
        // 0.833 and 1.667, and the exact end point is appended, so spacing stays below one unit.
        int count = (int)(line.Length / 1) + 1;
        int stepCount = count + 1;
        double step = line.Length / count;
        XYZ v = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
        XYZ xyz;
        var list = new List<XYZ>();
        for (int i = 0; i < stepCount - 1; i += 1)
        {
            xyz = line.GetEndPoint(0) + i * v * step;
            list.Add(xyz);
        }

        list.Add(line.GetEndPoint(1));

        return list;
    }

    public void Split(XYZ firstPoint)
    {
        // If no curve lies within 1e-6 of the point, the loop is left unchanged.
        SketchCurve curveByPoint = GetCurveByPoint(firstPoint);
        if (curveByPoint == null)
        {
            return;
        }

        SplitCurve(curveByPoint, firstPoint);
    }

    public void Split(IList<XYZ> points)
    {
        foreach (XYZ s in points)
        {
            Split(s);            
        }            
    }
    
    public void Split(XYZ firstPoint, XYZ secondPoint)
    {
        SketchCurve firstCurve = GetCurveByPoint(firstPoint);
        SketchCurve secondCurve = GetCurveByPoint(secondPoint);

        // A point on no curve of the loop is not split; the other point is still split alone.
        if (firstCurve == null || secondCurve == null)
        {
            Split(firstPoint);
            Split(secondPoint);
            return;
        }

        // When both points fall on one curve, it is split in a single call with both points;
        // splitting it twice would lose the first curve from the list lookup.
        if (firstCurve == secondCurve)
        {
            SplitOneCurve(firstCurve, firstPoint, secondPoint);
            return;
        }

        SplitCurve(firstCurve, firstPoint);
        SplitCurve(secondCurve, secondPoint);
    }

    private SketchCurve GetCurveByPoint(XYZ point)
    {
        // Of all curves within 1e-6, the nearest one is chosen, which matters when the point sits
        // on a shared vertex.
        return SketchCurves.Where(x => x.DistanceTo(point) < 1e-6).OrderBy(x => x.DistanceTo(point)).FirstOrDefault();
    }

    private void SplitOneCurve(SketchCurve sketchCurve, XYZ firstPoint, XYZ secondPoint)
    {
        // Null pieces are dropped, and the rest are inserted at the removed curve's index in the
        // order the splitter returns them.
        IList<Curve> curves = IoCContainer.ResolveMain<ICurveSplitter>().Split(sketchCurve.Curve, firstPoint, secondPoint);
        var list = curves.Where(x => x != null).ToList();
        int index = SketchCurves.IndexOf(sketchCurve);
        SketchCurves.RemoveAt(index);
        var list1 = list.Select(s => new SketchCurve(s)).ToList();
        for (int i = 0; i < list1.Count; i += 1)
        {
            SketchCurves.Insert(index + i, list1[i]);
        }
    }

    private void SplitCurve(SketchCurve firstCurve, XYZ firstPoint)
    {
        // Same replace-in-place step as SplitOneCurve, for a single split point.
        IList<Curve> firstSplitCurves = IoCContainer.ResolveMain<ICurveSplitter>().Split(firstCurve.Curve, firstPoint);
        var firstListTemp = firstSplitCurves.Where(x => x != null).ToList();
        int index = SketchCurves.IndexOf(firstCurve);
        SketchCurves.RemoveAt(index);
        var list = firstListTemp.Select(s => new SketchCurve(s)).ToList();
        for (int i = 0; i < list.Count; i += 1)
        {
            SketchCurves.Insert(index + i, list[i]);
        }
    }

    public (IList<SketchCurve> selectCurves1, IList<SketchCurve> selectCurves2) TakeCurvesBetween(XYZ firstPoint, XYZ secondPoint)
    {
        // The two results are complementary paths around the loop: one from the first point to the
        // second, and one from the second back to the first.
        IList<SketchCurve> firstList = CollectCurvesInside(firstPoint, secondPoint);
        IList<SketchCurve> secondList = CollectCurvesInside(secondPoint, firstPoint);
        return (firstList, secondList);
    }

    private IList<SketchCurve> CollectCurvesInside(XYZ firstPoint, XYZ secondPoint)
    {
        // Expects both points to be curve endpoints, as Split leaves them. The walk starts at the
        // curve that begins at firstPoint and stops at the curve that ends at secondPoint.
        SketchCurve firstCurve = SketchCurves
            .Where(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint) < 1e-6)
            .OrderBy(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint))
            .FirstOrDefault();
        SketchCurve secondCurve = SketchCurves
            .Where(x => x.Curve.GetEndPoint(1).DistanceTo(secondPoint) < 1e-6)
            .OrderBy(x => x.Curve.GetEndPoint(0).DistanceTo(firstPoint))
            .FirstOrDefault();
        
        int firstIndex = SketchCurves.IndexOf(firstCurve);
        int secondIndex = SketchCurves.IndexOf(secondCurve);
        var indexes = new List<int>() { firstIndex };
        int temp;
        // Steps forward with wraparound: with five curves, first index 3 and second index 1, the
        // indexes are 3, 4, 0, 1.
        for (int i = firstIndex; i != secondIndex; i = temp)
        {
            temp = i == (SketchCurves.Count - 1) ? 0 : i + 1;
            indexes.Add(temp);
        }

        return indexes.Select(s => SketchCurves[s]).ToList();
    }

    public IList<SketchLoop> GetAllNestedLoops()
    {
        // Lists the direct children first, then each child's descendants in turn.
        return new List<SketchLoop>().Concat(NestedLoops).Concat(NestedLoops.SelectMany(s => s.GetAllNestedLoops())).ToList();
    }

    public SketchLoop Copy()
    {
        // Only the curves are copied; the new loop starts with no nested loops and no outer loop.
        List<SketchCurve> curves = SketchCurves.Select(s => s.Copy()).ToList();
        return new SketchLoop(_doc, curves);
    }

    public bool IsPointInsideOrOnBorder(XYZ sketchPoint)
    {
        // The border test runs only for points that are not strictly inside.
        if (!IsPointInside(sketchPoint))
        {
            return IsSketchPointOnBorder(sketchPoint);
        }
        return true;
    }

    private bool IsSketchPointOnBorder(XYZ sketchPoint)
    {
        RTree<Curve> tree = CreateCurvesTree();
        // A one-unit rectangle around the point limits the candidate curves. A hit needs the
        // projection onto the curve to lie within the short curve tolerance.
        Rectangle rectangle = _rectangleCreator.GetRectangle(sketchPoint, 1);
        return tree.Intersects(rectangle).Any(x => x.Project(sketchPoint).XYZPoint.DistanceTo(sketchPoint) < _shortCurveTolerance);
    }

    public IList<XYZ> GetCornerPoints()
    {
        // Because the curves are chained, their start points are the loop's corners, with no
        // duplicates.
        return SketchCurves.Select(s => s.Curve.GetEndPoint(0)).ToList();
    }
}
