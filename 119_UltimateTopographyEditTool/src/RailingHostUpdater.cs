/*
 * Moves railings from one host element to another. When both hosts share a document, it finds
 * every railing in that document whose HostId is the old host's id and sets it to the new host's
 * id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class RailingHostUpdater : IElementRelator
{
    public RailingHostUpdater()
    {
    }

    public void RelateElements(Element oldHost, Element newHost)
    {
        // Hosts in different documents are left alone, and no railing changes.
        if (!RevitDocumentsAreEqual(oldHost, newHost))
        {
            return;
        }

        IList<Railing> relatedRailings = GetRelatedRailings(oldHost);

        foreach (Railing railing in relatedRailings)
        {
            railing.HostId = newHost.Id;
        }
    }

    private IList<Railing> GetRelatedRailings(Element host)
    {
        return new FilteredElementCollector(host.Document)
            .OfClass(typeof(Railing))
            .Cast<Railing>()
            .Where(railing => railing.HostId.Equals(host.Id))
            .ToList();
    }

    private bool RevitDocumentsAreEqual(Element oldHost, Element newHost)
    {
        return oldHost.Document.Equals(newHost.Document);
    }
}
