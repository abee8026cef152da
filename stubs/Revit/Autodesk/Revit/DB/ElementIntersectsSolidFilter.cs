// Stand-in for the host (Revit API): passes the elements whose solids share volume with the given solid.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        private readonly Solid _solid;

        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }

        public ElementIntersectsSolidFilter(Solid solid, bool inverted)
        {
            _solid = solid;
            Inverted = inverted;
        }

        protected override bool Passes(Element element) =>
            element.get_Geometry(new Options())?.OfType<Solid>().Any(s => s.Prisms != null && BooleanOperationsUtils.ExecuteBooleanOperation(_solid, s, BooleanOperationsType.Intersect).Volume > 1e-9) == true;
    }
}
