// Stand-in for the host (Revit API): how a DXF/DWG export writes texts.
namespace Autodesk.Revit.DB
{
    public enum TextTreatment
    {
        Exact,
        Approximate
    }
}
