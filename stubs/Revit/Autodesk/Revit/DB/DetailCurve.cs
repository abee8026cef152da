// Stand-in for the host (Revit API): a curve drawn in one view.
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
        public View OwnerView { get; set; }
    }
}
