// Stand-in for the host (Revit API): an element that hosts others (walls, floors).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document == null ? new List<ElementId>() : Document.Elements.OfType<FamilyInstance>().Where(f => f.Host == this).Select(f => f.Id).ToList();
    }
}
