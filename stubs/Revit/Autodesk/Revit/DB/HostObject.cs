// Stand-in for the host (Revit API): an element that hosts others (walls, floors, toposolids).
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document.Elements.OfType<Opening>().Where(o => o.Host == this).Select(o => o.Id).ToList();
    }
}
