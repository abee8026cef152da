// Stand-in for the host (Revit API): an opening cut into a host.
namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        public CurveArray BoundaryCurves { get; set; } = new CurveArray();
        public Element Host { get; set; }
    }
}
