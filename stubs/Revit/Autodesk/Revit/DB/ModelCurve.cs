// Stand-in for the host (Revit API): a model line.
namespace Autodesk.Revit.DB
{
    public class ModelCurve : CurveElement
    {
        public Element LineStyle { get; set; }
    }
}
