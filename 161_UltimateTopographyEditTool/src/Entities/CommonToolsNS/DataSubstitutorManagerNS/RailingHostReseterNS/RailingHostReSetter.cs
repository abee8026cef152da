/*
 * Moves every railing hosted by a source element onto a destination element in the same document.
 * Reset returns without changes when the documents differ. Otherwise it scans all railings in the
 * source document, keeps those whose HostId equals the source's id, and assigns the destination's
 * id as their host.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.RailingHostReseterNS
{
    internal class RailingHostReSetter : IRailingHostReSetter
    {
        public void Reset(Element sourceElement, Element destinationElement)
        {
            // Setting HostId to an id from another document would not refer to the destination
            // element.
            if (!AreDocumentsEqual(sourceElement, destinationElement))
                return;

            foreach (var railing in GetRailings(sourceElement))
            {
                railing.HostId = destinationElement.Id;
            }
        }

        private IList<Railing> GetRailings(Element sourceElement)
        {
            return new FilteredElementCollector(sourceElement.Document)
                .OfClass(typeof(Railing))
                .Cast<Railing>()
                .Where(x => x.HostId.Equals(sourceElement.Id))
                .ToList();
        }

        private bool AreDocumentsEqual(Element sourceElement, Element destinationElement)
        {
            return sourceElement.Document.Equals(destinationElement.Document);
        }
    }
}
