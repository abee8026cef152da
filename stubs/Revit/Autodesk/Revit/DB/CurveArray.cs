// Stand-in for the host (Revit API): an array of curves (an opening's boundary).
namespace Autodesk.Revit.DB
{
    public class CurveArray
    {
    }
}
