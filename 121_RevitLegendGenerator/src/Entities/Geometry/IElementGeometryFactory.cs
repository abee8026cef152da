using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Geometry
{
    public interface IElementGeometryFactory
    {
        IEnumerable<Solid> GetSolidGeometry(Element element);
    }
}
