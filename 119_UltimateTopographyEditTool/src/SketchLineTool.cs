/*
 * Draws temporary sketch model lines that follow a mouse drag, and EditPoints must run first to
 * reset the point history and id lists and capture the active document. RemovePoint records
 * clicked points, drawing a fixed segment from the previous point on every click after the first.
 * EditPoint deletes the last rubber-band lines and redraws them from the recorded points to the
 * cursor. StopDrag deletes both the rubber-band lines and the fixed segments, and every created
 * line is styled, drawn and registered with the test-case manager.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchLineTool : IPointEditor
{
    private readonly IToleranceSettings _appMainSettingsUtils;

    /// <summary>
    /// Clicked points in order; GetPoints returns this same list instance.
    /// </summary>
    private IList<XYZ> mouseXyzHistory;
    /// <summary>
    /// Fixed segments between consecutive clicks, kept until StopDrag.
    /// </summary>
    private IList<ElementId> draggingPreviousSketches;
    /// <summary>
    /// Rubber-band lines from the latest EditPoint, replaced on each call.
    /// </summary>
    private IList<ElementId> draggingLatestSketches;
    private Document doc;

    public SketchLineTool(IToleranceSettings appMainSettingsUtils)
    {
        _appMainSettingsUtils = appMainSettingsUtils;
    }

    public void EditPoints(UIApplication uiapp)
    {
        mouseXyzHistory = new List<XYZ>();
        draggingPreviousSketches = new List<ElementId>();
        draggingLatestSketches = new List<ElementId>();
        doc = uiapp.ActiveUIDocument.Document;
    }

    #region mouse drag inputs
    public void EditPoint(XYZ latestMouseXyz)
    {
        DeletePreviousSketchElems();
        draggingLatestSketches = MakeSketchesSingleLineToCurrentMouse(latestMouseXyz);
    }

    private IList<ElementId> MakeSketchesSingleLineToCurrentMouse(XYZ latestMouseXyz)
    {
        // With no clicks nothing is drawn. One click gives a single line from that point to the
        // cursor. Two or more give one line from the first click and one from the last click, both
        // ending at the cursor, closing the outline.
        switch (mouseXyzHistory.Count)
        {
            case 0:
                return new List<ElementId>();
            case 1:
                return DrawOneLineWithStartAndEndPoint(latestMouseXyz);
            default:
                return DrawTwoLineWithStartAndMiddleAndEndPoint(latestMouseXyz);
        }
    }

    private IList<ElementId> DrawTwoLineWithStartAndMiddleAndEndPoint(XYZ latestMouseXyz)
    {
        var first = MakeSketchLine(mouseXyzHistory[0], latestMouseXyz);
        var middle = MakeSketchLine(mouseXyzHistory.Last(), latestMouseXyz);

        return new List<ElementId>() { first, middle };
    }

    private IList<ElementId> DrawOneLineWithStartAndEndPoint(XYZ latestMouseXyz)
    {
        var middle = MakeSketchLine(mouseXyzHistory[0], latestMouseXyz);

        return new List<ElementId>() { middle };
    }

    private ElementId MakeSketchLine(XYZ start, XYZ end)
    {
        var lenMin = _appMainSettingsUtils.GetSmoothingFactor();

        // Segments shorter than the smoothing factor are not created; for example, with a factor
        // of 0.5, a 0.3-long segment returns InvalidElementId, which the later deletion skips.
        var line = start.DistanceTo(end) < lenMin ? null : Line.CreateBound(start, end);
        if (line == null)
        {
            return ElementId.InvalidElementId;
        }

        ServiceContainer.GetSketchUtil().SetLineStyle(line, InnerLineStyle.Sketch);

        var modelCurveId = ServiceContainer.GetSketchLineDrawer().DrawSketchLine(new List<GeometryObject>() { line });
        ServiceContainer.GetTestCaseManager().AddBabyElement(doc.GetElement(modelCurveId));

        return modelCurveId;
    }
    #endregion

    #region Getters
    public IList<XYZ> GetPoints()
    {
        return mouseXyzHistory;
    }
    #endregion

    #region methods with multiple items
    /// <summary>
    /// Filters out invalid ids and elements that are gone or no longer valid, so Delete is only
    /// called on live elements.
    /// </summary>
    private bool IsSketchElemAvailable(ElementId sketchId)
    {
        if (sketchId.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        var sketch = doc.GetElement(sketchId);

        return sketch?.IsValidObject ?? false;
    }

    private void DeletePreviousSketchElems() => DeleteSketchElemIfExist(draggingLatestSketches);

    private void DeleteSketchElemIfExist(IList<ElementId> removingSketches)
    {
        var isAvailableSketches = removingSketches.Where(IsSketchElemAvailable).ToList();

        // Skipping the call when nothing remains avoids calling Delete with an empty set.
        if (CollectionHelper.IsNullOrEmpty(isAvailableSketches))
        {
            return;
        }

        doc.Delete(isAvailableSketches);
    }
    #endregion

    public void RemovePoint(XYZ mouseLocation)
    {
        // The first click only starts the path; there is no earlier point to draw a segment from
        // yet.
        if (mouseXyzHistory.Count == 0)
        {
            mouseXyzHistory.Add(mouseLocation);
            return;
        }

        RemainOneSketchesOnDragging(mouseLocation);
    }

    private void RemainOneSketchesOnDragging(XYZ mouseLocation)
    {
        var sketch = MakeSketchLine(mouseXyzHistory.Last(), mouseLocation);
        draggingPreviousSketches.Add(sketch);
        mouseXyzHistory.Add(mouseLocation);
    }

    public void StopDrag()
    {
        DeletePreviousSketchElems();
        // Rubber-band lines are deleted first, then the fixed segments; the point history is left
        // as is, and the stale rubber-band ids are later filtered out as unavailable.
        DeleteAllDragWithStopDrag();
    }

    private void DeleteAllDragWithStopDrag()
    {
        DeleteSketchElemIfExist(draggingPreviousSketches);
        draggingPreviousSketches = new List<ElementId>();
    }
}
