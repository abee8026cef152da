// Stand-in for the host (Revit API): the solid-solid cuts between elements; the stand-in records none.
using System.Collections.Generic;
namespace Autodesk.Revit.DB
{
    public static class SolidSolidCutUtils
    {
        public static ICollection<ElementId> GetCuttingSolids(Element element) => new List<ElementId>();
    }
}
