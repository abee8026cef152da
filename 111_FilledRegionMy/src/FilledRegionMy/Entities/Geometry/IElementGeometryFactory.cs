/*
 * Contract for getting an element's solids, either without options or with caller-supplied
 * geometry Options.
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
