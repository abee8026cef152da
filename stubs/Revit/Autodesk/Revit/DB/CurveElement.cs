// Stand-in for the host (Revit API): an element that is a curve (model or detail line), with its line style.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; internal set; }

        public ICollection<ElementId> GetLineStyleIds() => Document == null ? new List<ElementId>() : Document.Elements.OfType<GraphicsStyle>().Select(s => s.Id).ToList();

        public Element LineStyle { get; set; }

        public SketchPlane SketchPlane { get; internal set; }
    }
}
