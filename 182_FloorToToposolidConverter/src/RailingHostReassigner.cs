/*
 * Moves railings from one host to another. Every Railing in the source element's document whose
 * HostId equals the source's id gets the target's id as its new host, which means the caller needs
 * an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

internal sealed class RailingHostReassigner:ElementComparer {
    public void Compare(Element source,Element target) {
        foreach(Railing railing in GetHostedRailings(source)) {
            railing.HostId=target.Id;
        }
    }


    private IList<Railing> GetHostedRailings(Element host) {
        bool IsHostedBy(Railing railing) {
            return railing.HostId==host.Id;
        }

        return new FilteredElementCollector(host.Document).OfClass(typeof(Railing)).Cast<Railing>().Where(IsHostedBy).ToList();
    }
}
