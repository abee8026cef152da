/*
 * Shows an in-canvas control at a point through TemporaryGraphicsManager and keeps the control id,
 * so the same manager can remove it later; the stored position can be read and replaced.
 */
using Autodesk.Revit.DB;

/// <summary>
/// Класс для реализации управления графикой, управляемой курсором
/// </summary>
internal sealed class PointMarker
{
    private readonly int _controlId;
    private XYZ _point;
    public PointMarker(TemporaryGraphicsManager manager, XYZ point)
    {
        _point = point;
        var inCanvasControlData = new InCanvasControlData("", point);
        _controlId = manager.AddControl(inCanvasControlData, ElementId.InvalidElementId);
    }

    public XYZ GetPosition()
        => _point;
    public void SetPosition(XYZ value)
        => _point = value;
    public void RemoveFrom(TemporaryGraphicsManager manager)
        => manager.RemoveControl(_controlId);
}
