// Stand-in for the host (Revit API): an element drawn as a curve (a model line), on its sketch plane.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CurveElement : Element
    {
        private Curve _geometryCurve;

        /// <summary>The element's curve: its location's curve where it has one, so that moving either moves both.</summary>
        public Curve GeometryCurve
        {
            get => Location is LocationCurve locationCurve ? locationCurve.Curve : _geometryCurve;
            set
            {
                _geometryCurve = value;
                if (Location is LocationCurve locationCurve)
                    locationCurve.Curve = value;
            }
        }

        /// <summary>The line styles the curve may take: the graphics styles the document holds.</summary>
        public ICollection<ElementId> GetLineStyleIds() => Document == null ? new List<ElementId>() : Document.Elements.OfType<GraphicsStyle>().Select(s => s.Id).ToList();

        public Element LineStyle { get; set; }

        public SketchPlane SketchPlane { get; set; }
    }
}
