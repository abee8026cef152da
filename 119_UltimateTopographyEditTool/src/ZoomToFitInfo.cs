/*
 * Holds a zoom case along with its label, direction and axis, each looked up once from
 * ZoomToFitExtensions when the object is constructed.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ZoomToFitInfo
{
    private readonly string _name;
    private readonly XYZ _lookPoint;
    private readonly ZoomToFitCase _type;
    private readonly XYZ _upDirectory;

    public ZoomToFitInfo(
        ZoomToFitCase type)
    {
        _type = type;
        _name = ZoomToFitExtensions.GetLabel(type);
        _lookPoint = ZoomToFitExtensions.GetDirection(type);
        _upDirectory = ZoomToFitExtensions.GetAxis(type);
    }

    public string Name => _name;

    /// <summary>
    /// Returns the value from GetDirection for this case.
    /// </summary>
    public XYZ GetViewPoint()
    {
        return _lookPoint;
    }

    public ZoomToFitCase Type => _type;

    /// <summary>
    /// Returns the value from GetAxis, not a point computed from the view.
    /// </summary>
    public XYZ GetTargetPoint()
    {
        return _upDirectory;
    }
}
