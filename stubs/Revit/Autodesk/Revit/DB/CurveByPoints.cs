// Stand-in for the host (Revit API): a model curve through reference points of a conceptual mass.
namespace Autodesk.Revit.DB
{
    public class CurveByPoints : CurveElement { }
}
