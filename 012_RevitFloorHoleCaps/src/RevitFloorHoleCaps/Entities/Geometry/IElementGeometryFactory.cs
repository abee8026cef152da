/*
 * Contract yielding an element's solids, either with default geometry options or with supplied
 * Options.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Geometry
{
    public interface IElementGeometryFactory
    {
        IEnumerable<Solid> GetSolidGeometry(Element element);
        IEnumerable<Solid> GetSolidGeometry(Element element, Options options);
    }
}
