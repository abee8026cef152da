// Stand-in for the host (Revit API): the sketch of a sketch-based element.
namespace Autodesk.Revit.DB
{
    public class Sketch : Element
    {
        public ElementId OwnerId { get; set; } = ElementId.InvalidElementId;

        public CurveArrArray Profile { get; set; } = new CurveArrArray();
    }
}
