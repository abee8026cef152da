namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;

internal sealed partial class PointSequenceRecorder
{
    /// <summary>
    /// A picked point as a point shape (DirectShapeBuilder, the tool's temporary shapes).
    /// </summary>
    private ElementId CreateMarker(XYZ point)
    {
        return CreateBuilder().CreatePointShape(Point.Create(point));
    }

    /// <summary>
    /// A segment as a line shape; ends closer than the short curve tolerance give no line
    /// (InvalidElementId), which the deletes skip.
    /// </summary>
    private ElementId CreateLine(XYZ start, XYZ end)
    {
        if (start.DistanceTo(end) < _minLength)
        {
            return ElementId.InvalidElementId;
        }
        return CreateBuilder().CreateCurveShape(Line.CreateBound(start, end));
    }

    private DirectShapeBuilder CreateBuilder()
    {
        DirectShapeBuilder builder = new DirectShapeBuilder();
        builder.SetDocument(_doc);
        return builder;
    }
}
