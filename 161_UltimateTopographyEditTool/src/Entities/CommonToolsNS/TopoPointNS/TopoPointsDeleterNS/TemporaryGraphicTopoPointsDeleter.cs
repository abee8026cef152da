/*
 * Deletes temporary-graphic topo points one by one through each point's own Delete.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;

internal class TemporaryGraphicTopoPointsDeleter : ITopoPointsDeleter
{
    public void Delete(Document document, IList<ITopoPoint> topoPoints)
    {
        // Only points with a valid representation are deleted, and the filtered list is copied
        // before deleting starts.
        foreach (var topoPoint in topoPoints.Where(x => x.IsRepresentationValid()).ToList())
            topoPoint.Delete();
    }
}
