/*
 * Contract for extracting the solids of a Revit element, using either default or caller-supplied
 * geometry options.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Geometry
{
    public interface IElementGeometryFactory
    {
        IEnumerable<Solid> GetSolidGeometry(Element element);

        IEnumerable<Solid> GetSolidGeometry(Element element, Options options);
    }
}
