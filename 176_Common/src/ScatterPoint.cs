/*
 * Describes one placement point: its position, the host id stored through SetHostId, and an
 * optional distance. The remaining fields start at unset values such as -1 or InvalidElementId.
 */
using Autodesk.Revit.DB;

sealed partial class ScatterPoint
{
    public XYZ Position;
    public double Distance = 0d;
    public long Index = -1L;
    private ElementId hostId = ElementId.InvalidElementId;
    public ElementId TypeId = ElementId.InvalidElementId;
    public string Label = string.Empty;

    public ScatterPoint(XYZ position, ElementId elementId)
    {
        Position = position;
        SetHostId(elementId);
    }

    public ScatterPoint(XYZ position, ElementId elementId, double distance)
    {
        Position = position;
        SetHostId(elementId);
        Distance = distance;
    }
}
