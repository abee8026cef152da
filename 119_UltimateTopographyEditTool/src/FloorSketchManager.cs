/*
 * Edits the sketch of a Revit floor. Init takes the document and sketch from a floor. Each public
 * edit then opens a SketchEditScope on that sketch, runs transactions inside it, and commits the
 * scope with the shared failure context after the inner transaction commits. New curves are
 * shifted vertically onto the sketch plane height. Removal first moves curves that are a few
 * degrees off the axis or diagonal directions, then deletes every matching curve. GetInsideCurves
 * keeps only candidate curves that do not touch existing sketch lines, using an R-tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
using UltimateTopographyEditTool.Help;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FloorSketchManager : IToposolidSketchManager
{
    /// <summary>
    /// Builds the R-tree of existing sketch curves and the padded bounding rectangles used by
    /// GetInsideCurves.
    /// </summary>
    private readonly ISpatialIndexer spatialIndexer;

    /// <summary>
    /// Set only by Init, together with sketch; every other member reads them, so Init with a
    /// non-null floor must run first.
    /// </summary>
    private Document document;

    private Sketch sketch;

    /// <summary>
    /// Attached to each inner transaction and passed to the scope commit, so one failure handler
    /// covers both levels.
    /// </summary>
    private FailureContext failureContext;

    public FloorSketchManager(ISpatialIndexer spatialIndexer)
    {
        this.spatialIndexer = spatialIndexer;
    }

    /// <summary>
    /// Height of the sketch plane origin, used as the target elevation for created and moved
    /// curves.
    /// </summary>
    private double GetSketchPlaneZ()
    {
        return sketch.SketchPlane.GetPlane().Origin.Z;
    }

    public void Init(Floor floor)
    {
        if (floor == null)
        {
            // A null floor keeps whatever document and sketch were already set.
            return;
        }

        document = floor.Document;
        // Yields null if the floor's sketch id does not resolve to a Sketch.
        sketch = document.GetElement(floor.SketchId) as Sketch;
    }

    public void ModifySketch(IList<ElementId> curveIds, IList<Curve> curves)
    {
        // With nothing to remove and nothing to add, no edit scope is opened at all.
        if (!curveIds.Any() && !curves.Any())
        {
            return;
        }

        using var sketchEditScope = new SketchEditScope(document, StringResolver.Lookup2(-1193607866));
        sketchEditScope.Start(sketch.Id);
        // RemoveCurves runs its own transactions, so it is called inside the started scope but
        // before this method's transaction begins.
        if (curveIds.Any())
        {
            RemoveCurves(curveIds);
        }

        using var transaction = new Transaction(document, StringResolver.Lookup2(-1193607856));
        failureContext.Set(transaction);
        transaction.Start();
        document.Regenerate();
        CreateCurvesOnPlane(curves);
        transaction.Commit();
        // The scope is committed only after the inner transaction has committed.
        sketchEditScope.Commit(failureContext);
    }

    /// <summary>
    /// Resolves every sketch member id and keeps CurveElements whose category id is -2000121;
    /// elements without a category are skipped.
    /// </summary>
    private IList<CurveElement> GetSketchCurveElements()
    {
        return (from p in sketch.GetAllElements()
                select document.GetElement(p))
            .Where((Element p) => p.Category is not null && p.Category.Id.IntegerValue == -2000121)
            .Where((Element p) => p is CurveElement)
            .Cast<CurveElement>().ToList();
    }

    private void RemoveCurves(IList<ElementId> curveIds)
    {
        // Ids that are not CurveElements of that category are ignored.
        var xa = (from p in curveIds
                select document.GetElement(p))
            .Where((Element p) => p is CurveElement && p.Category is not null && p.Category.Id.IntegerValue == -2000121)
            .Cast<CurveElement>().ToList();
        // Curves within 5 degrees of, but not exactly on, an axis or diagonal direction are moved
        // first; all filtered curves, moved or not, are then deleted.
        var list = xa.Where(IsNotSlightlySkewed).ToList();
        var list2 = xa.Except(list).ToList();
        MoveCurvesAside(list2);
        DeleteCurveElements(xa);
    }

    private void MoveCurvesAside(List<CurveElement> curveElements)
    {
        var existingDasheLines = GetSketchCurveElements();
        // The start X is the highest Z among tessellated points of all current sketch curves plus
        // 10, or 0 with no curves. For example, a maximum Z of 3 gives 13, so curves get unit
        // lines along Y starting at X 13, 23, 33 at the sketch plane height.
        var num = existingDasheLines.Any()
            ? existingDasheLines.SelectMany((CurveElement p) => p.GeometryCurve.Tessellate()).Max((XYZ p) => p.Z) +
              10.0
            : 0.0;
        var num2 = GetSketchPlaneZ();
        using Transaction transaction = new Transaction(document);
        transaction.Start(StringResolver.Lookup2(-1193607899));
        for (int i = 0; i < curveElements.Count; i++)
        {
            CurveElement curveElement = curveElements[i];
            XYZ xYZ = new XYZ(num + 10 * i, 0.0, num2);
            Line curve = Line.CreateBound(xYZ, xYZ + XYZ.BasisY);
            // Replaces each curve's geometry in place; true is passed as the override-joins
            // argument.
            curveElement.SetGeometryCurve(curve, true);
        }

        transaction.Commit();
    }

    private void DeleteCurveElements(List<CurveElement> curveElements)
    {
        // Null or empty input opens no transaction.
        if (CollectionHelper.IsNullOrEmpty(curveElements))
        {
            return;
        }

        using var transaction = new Transaction(document);
        transaction.Start(StringResolver.Lookup2(-1193620923));
        document.Delete((from p in curveElements
            select p.Id).ToList());
        transaction.Commit();
    }

    /// <summary>
    /// Non-line curves are never treated as skewed. The nearest of eight directions at 45 degree
    /// steps is chosen by GetPlanarAngle. The signed angle to it is wrapped into (-pi, pi], and the
    /// result is true for a magnitude above 1e-10 and below pi/36 (5 degrees). For example, a line
    /// at 3 degrees gives an angle to BasisX of 357 degrees, which wraps to -3 degrees and returns
    /// true. An exact 0 degree line or a 10 degree line returns false.
    /// </summary>
    private bool IsSlightlySkewed(CurveElement curveElement)
    {
        var line = curveElement.GeometryCurve as Line;
        if (line is null)
        {
            return false;
        }

        var direction = (from p in Enumerable.Select(
                    new List<XYZ>
                    {
                        XYZ.BasisX, XYZ.BasisX.Negate(), XYZ.BasisY, XYZ.BasisY.Negate(), new XYZ(1.0, 1.0, 0.0).Normalize(),
                        new XYZ(-1.0, 1.0, 0.0).Normalize(), new XYZ(-1.0, -1.0, 0.0).Normalize(),
                        new XYZ(1.0, -1.0, 0.0).Normalize()
                    },
                    (XYZ p) => new
                    {
                        p, angle = GetPlanarAngle(line.Direction, p)
                    })
                orderby p.angle
                select p).FirstOrDefault()
            ?.p;
        double num = line.Direction.AngleOnPlaneTo(direction, XYZ.BasisZ);
        if (num > Math.PI)
        {
            num -= Math.PI * 2.0;
        }

        double num2 = Math.Abs(num);
        return num2 > 1.0E-10 && num2 < Math.PI / 36.0;
    }

    /// <summary>
    /// AngleOnPlaneTo gives a counterclockwise angle in [0, 2pi), so taking the smaller of the two
    /// directions yields the unsigned gap. For example, 350 and 10 degrees give 10 degrees.
    /// </summary>
    private double GetPlanarAngle(XYZ first, XYZ second)
    {
        return Math.Min(Math.Abs(first.AngleOnPlaneTo(second, XYZ.BasisZ)), Math.Abs(second.AngleOnPlaneTo(first, XYZ.BasisZ)));
    }

    /// <summary>
    /// Adds the curves in one committed sketch edit, then deletes those same new ids in a second,
    /// separate edit.
    /// </summary>
    public void AddAndRemove(IList<Curve> curves)
    {
        IList<ElementId> list = AddInSketch(curves);
        DeleteInSketch(list);
    }

    public void RedrawCurves(IList<ElementId> curveIds)
    {
        using var sketchEditScope = new SketchEditScope(document, StringResolver.Lookup2(-1193607866));
        sketchEditScope.Start(sketch.Id);
        using var transaction = new Transaction(document, StringResolver.Lookup2(-1193607856));
        failureContext.Set(transaction);
        transaction.Start();
        // Geometry is read before the delete below, because deleted elements can no longer be
        // resolved.
        IList<Curve> list = GetCurves(curveIds);
        if (curveIds.Any())
        {
            // Deletes every given id, including any that GetCurves filtered out. The redrawn
            // curves keep their original geometry with no vertical shift.
            document.Delete(curveIds);
        }

        DrawCurves(list);
        transaction.Commit();
        sketchEditScope.Commit(failureContext);
    }

    public IList<Curve> GetInsideCurves(IList<Curve> curves)
    {
        IList<CurveElement> list = GetSketchCurveElements();
        // Existing sketch curves are indexed with a 0.001 tolerance.
        var tree = spatialIndexer.BuildCurveTree2((from p in list
            select p.GeometryCurve).ToList(), 0.001);
        return curves.Where((Curve p) => IsClearOfExisting(p, tree)).ToList();
    }

    private bool IsClearOfExisting(Curve curve, RTree.RTree<Curve> tree)
    {
        RTree.Rectangle rectangle = spatialIndexer.CreateBounds(curve, 0.016404199475065617);
        IList<XYZ> pts = curve.Tessellate();
        // The curve is kept only if the Intersects test against its tessellated points fails for
        // every indexed curve whose box overlaps its padded rectangle. With no overlapping curve,
        // All returns true.
        return tree.Intersects(rectangle).All((Curve p) => !p.Tessellate().Intersects(pts));
    }

    private void DrawCurves(IList<Curve> curves)
    {
        foreach (Curve item in curves)
        {
            document.Create.NewModelCurve(item, sketch.SketchPlane);
        }
    }

    private IList<Curve> GetCurves(IList<ElementId> curveIds)
    {
        return (from p in curveIds
                select document.GetElement(p))
            .Where((Element p) => p is CurveElement && p.Category is not null && p.Category.Id.IntegerValue == -2000121)
            .Cast<CurveElement>().Select((CurveElement p) => p.GeometryCurve).ToList();
    }

    private void DeleteInSketch(IList<ElementId> curveIds)
    {
        // An empty id list opens no edit scope.
        if (!curveIds.Any())
        {
            return;
        }

        using var sketchEditScope = new SketchEditScope(document, StringResolver.Lookup2(-1193607866));
        sketchEditScope.Start(sketch.Id);
        using var transaction = new Transaction(document, StringResolver.Lookup2(-1193607856));
        failureContext.Set(transaction);
        transaction.Start();
        document.Delete(curveIds);
        transaction.Commit();
        sketchEditScope.Commit(failureContext);
    }

    /// <summary>
    /// Returns the ids of the new model curves so that callers such as AddAndRemove can act on them
    /// later.
    /// </summary>
    private IList<ElementId> AddInSketch(IList<Curve> curves)
    {
        using var sketchEditScope = new SketchEditScope(document, StringResolver.Lookup2(-1193607866));
        sketchEditScope.Start(sketch.Id);
        using var transaction = new Transaction(document, StringResolver.Lookup2(-1193607856));
        failureContext.Set(transaction);
        transaction.Start();
        IList<ElementId> result = CreateCurvesOnPlane(curves);
        transaction.Commit();
        sketchEditScope.Commit(failureContext);
        return result;
    }

    private IList<ElementId> CreateCurvesOnPlane(IList<Curve> curves)
    {
        List<ElementId> list = new List<ElementId>();
        var sketchPlane = sketch.SketchPlane;
        var num = GetSketchPlaneZ();
        foreach (Curve item in curves)
        {
            // Only the first tessellated point sets the shift, so a curve that is not flat stays
            // unflat. An empty tessellation counts as Z 0. For example, a plane at Z 10 and a
            // first point at Z 4 translate the curve by +6.
            var z = item.Tessellate().FirstOrDefault()?.Z ?? 0.0;
            double value = num - z;
            var id = Transform.CreateTranslation(XYZ.BasisZ * value);
            var modelCurve = document.Create.NewModelCurve(item.CreateTransformed(id), sketchPlane);
            list.Add(modelCurve.Id);
        }

        return list;
    }

    private bool IsNotSlightlySkewed(CurveElement curveElement)
    {
        return !IsSlightlySkewed(curveElement);
    }
}
