/*
 * Edits the boundary sketch of a Floor. Init must run first, because it captures the document and
 * the sketch that every other method uses. ModifySketch and RedrawCurves open a SketchEditScope on
 * that sketch with a Transaction inside it; _shapeElementsRemover serves as failure handler for
 * the transaction and as failure preprocessor for the scope, so its object must implement both
 * interfaces. AddAndRemoveCirclesWithSkecthExtension chains three edits: it swaps the sketch for
 * an offset rectangle, applies the given curves, then puts the original curves back.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Manages sketch operations for finding edges inside shapes, adding and removing objects,
/// working with sketches and shapes of modified elements.
/// </summary>
internal sealed partial class ToposolidSketchManager: IToposolidSketchManager
{
    private readonly IRTreeIndexer _getCurveRemover;
    private Document _document;
    private Sketch _sketch;
    private ContourStorage _shapeElementsRemover;

    public ToposolidSketchManager(IRTreeIndexer getCurveRemover)
    {
        _getCurveRemover = getCurveRemover;
    }

    /// <summary>
    /// A null floor returns early and keeps any earlier document and sketch. The as-cast yields
    /// null when the element behind SketchId is not a Sketch.
    /// </summary>
    public void Init(Floor floor)
    {
        if (floor == null)
            return;

        _document = floor.Document;
        _sketch = _document.GetElement(floor.SketchId) as Sketch;
    }

    public void ModifySketch(IList<ElementId> idsToRemove, IList<Curve> curvesToAdd)
    {
        // Returns before opening a scope when both lists are empty, so no empty edit is committed.
        // A null list throws from Any.
        if (!idsToRemove.Any() && !curvesToAdd.Any())
            return;

        using (SketchEditScope editScope = new(_document, ConstantDecoder.Decode(609445579)))
        {
            // The scope is started on the sketch id before any curve is removed. Removals run
            // inside the scope but before the inner transaction starts.
            editScope.Start(_sketch.Id);

            if (idsToRemove.Any())
                this.RemoveCurves(idsToRemove);

            using (Transaction transaction = new(_document, ConstantDecoder.Decode(609445621)))
            {
                ((IFailureHandler)_shapeElementsRemover).Set(transaction);
                transaction.Start();
                // Regenerates inside the started transaction so the document is updated after the
                // removals, and before the new curves are drawn.
                _document.Regenerate();
                this.DrawCurves(curvesToAdd);
                transaction.Commit();
            }

            // The scope commits only after the inner transaction has committed, with the same
            // object preprocessing any failures.
            editScope.Commit((IFailuresPreprocessor)_shapeElementsRemover);
        }
    }

    /// <summary>
    /// Maps the curves to element ids and hands those ids to the DrawCurves overload; this method
    /// opens no scope or transaction of its own.
    /// </summary>
    public void AddAndRemove(IList<Curve> curves)
    {
        IList<ElementId> curveIds = this.GetCurveIds(curves);
        this.DrawCurves(curveIds);
    }

    public void RedrawCurves(IList<ElementId> curveIds)
    {
        using (SketchEditScope editScope = new(_document, ConstantDecoder.Decode(609445579)))
        {
            editScope.Start(_sketch.Id);

            using (Transaction transaction = new(_document, ConstantDecoder.Decode(609445621)))
            {
                ((IFailureHandler)_shapeElementsRemover).Set(transaction);
                transaction.Start();

                // The curve geometry is read before the elements are deleted, because after Delete
                // it can no longer be fetched by id.
                IList<Curve> curves = this.GetCurves(curveIds);

                // An empty id list skips Delete, and the empty curve list still goes to
                // RemoveCurves.
                if (curveIds.Any())
                    _document.Delete(curveIds);

                this.RemoveCurves(curves);
                transaction.Commit();
            }

            editScope.Commit((IFailuresPreprocessor)_shapeElementsRemover);
        }
    }

    public IList<Curve> GetInsideCurves(IList<Curve> curves)
    {
        IList<CurveElement> curveElements = this.GetSketchCurveElements();
        // Indexes the current sketch curves in an R-tree with a tolerance of 0.001. It returns the
        // input curves that IsInside accepts, in their original order.
        RTree<Curve> curveIndex = _getCurveRemover.BuildCurveTree(curveElements.Select(element => element.GeometryCurve).ToList(), 0.001);
        return curves.Where(curve => this.IsInside(curveIndex, curve)).ToList();
    }

    public void AddAndRemoveCirclesWithSkecthExtension(double offset, IList<Curve> curves)
    {
        IList<CurveElement> curveElements = this.GetSketchCurveElements();
        List<Curve> originalCurves = curveElements.Select(element => element.GeometryCurve).ToList();
        List<XYZ> points = curveElements.SelectMany(element => element.GeometryCurve.Tessellate()).ToList();

        // A sketch with no curve points returns without any edit.
        if (!points.Any())
            return;

        // The frame lies flat at the height of the first tessellated point.
        double z = points.FirstOrDefault()!.Z;
        // Example: points spanning x from 0 to 10 and y from 0 to 5 with offset 2 give corners
        // (-2,-2), (12,-2), (12,7) and (-2,7).
        double minX = points.Min(point => point.X) - offset;
        double maxX = points.Max(point => point.X) + offset;
        double minY = points.Min(point => point.Y) - offset;
        double maxY = points.Max(point => point.Y) + offset;

        List<XYZ> corners = new()
        {
            new XYZ(minX, minY, z),
            new XYZ(maxX, minY, z),
            new XYZ(maxX, maxY, z),
            new XYZ(minX, maxY, z)
        };

        List<Curve> frame = new();
        for (int i = 0; i < corners.Count; i++)
        {
            // The last index wraps to 0, so four lines close the rectangle.
            int next = i == corners.Count - 1 ? 0 : i + 1;
            frame.Add(Line.CreateBound(corners[i], corners[next]));
        }

        // Each ModifySketch call is a separate scope, so the frame is committed before
        // AddAndRemove runs.
        this.ModifySketch(curveElements.Select(element => element.Id).ToList(), frame);
        this.AddAndRemove(curves);

        // Takes every curve now in the sketch, including those added by AddAndRemove and not only
        // the four frame lines, and swaps them all for the original geometry.
        List<ElementId> frameIds = this.GetSketchCurveElements().Select(element => element.Id).ToList();
        this.ModifySketch(frameIds, originalCurves);
    }
}
