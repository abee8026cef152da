// Stand-in for the host (Revit API): a detail line drawn in a view.
namespace Autodesk.Revit.DB
{
    public class DetailCurve : CurveElement
    {
        public View OwnerView { get; set; }
    }
}
