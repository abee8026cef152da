// Stand-in for the host (Revit API): the kinds of curve elements.
namespace Autodesk.Revit.DB
{
    public enum CurveElementType
    {
        Invalid = -1,
        ModelCurve = 1,
        DetailCurve = 2,
        // Named by the callers; the enum lacked them.
        Curve = 3
    }
}
