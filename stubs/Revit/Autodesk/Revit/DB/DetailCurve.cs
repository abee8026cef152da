// Stand-in for the host (Revit API): a detail line drawn in a view, with its line style.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class DetailCurve : Element
    {
        public ICollection<ElementId> GetLineStyleIds() => Document == null ? new List<ElementId>() : Document.Elements.OfType<GraphicsStyle>().Select(s => s.Id).ToList();
        public Element LineStyle { get; set; }
    }
}
