// Stand-in for the host (Revit API): an element drawn as a curve (a model line), on its sketch plane.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        public Curve GeometryCurve { get; set; }

        /// <summary>The line styles the curve may take: the graphics styles the document holds.</summary>
        public ICollection<ElementId> GetLineStyleIds() => Document == null ? new List<ElementId>() : Document.Elements.OfType<GraphicsStyle>().Select(s => s.Id).ToList();

        public Element LineStyle { get; set; }

        public SketchPlane SketchPlane { get; set; }
    }
}
