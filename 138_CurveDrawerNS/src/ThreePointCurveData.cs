/*
 * Stores three defining points and their curve settings, plus a current point that can change.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.Data;

internal sealed class ThreePointCurveData
{
    private readonly XYZ _firstPoint;
    private readonly XYZ _secondPoint;
    private readonly XYZ _thirdPoint;
    private readonly CurveSettings _settings;
    /// <summary>
    /// This is the only field that is not readonly and not set by the constructor, so it stays null
    /// until assigned.
    /// </summary>
    private XYZ _currentPoint;

    public ThreePointCurveData(XYZ firstPoint, XYZ secondPoint, XYZ thirdPoint, CurveSettings settings)
    {
        _firstPoint = firstPoint;
        _secondPoint = secondPoint;
        _thirdPoint = thirdPoint;
        _settings = settings;
    }
}
