using System.Drawing;
using Autodesk.Revit.DB;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class ViewBoundsCalculator
{
    private readonly Reference _reference;
    private readonly BoundingBoxXYZ _boundingBox;
    private readonly Rectangle? _bounds;

    /// <summary>
    /// The bounding box must be computed first, because the outline used for the bounds comes from
    /// it. The bounds may be null.
    /// </summary>
    public ViewBoundsCalculator(View view, Reference reference)
    {
        _reference = reference;
        _boundingBox = CalculateBoundingBox(view.Document, view, reference);
        _bounds = CalculateBounds(GetViewOutline());
    }
}
