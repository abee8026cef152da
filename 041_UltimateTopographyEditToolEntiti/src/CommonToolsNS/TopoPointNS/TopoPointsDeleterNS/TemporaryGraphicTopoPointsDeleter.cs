/*
 * Deletes each point that still has a valid representation by calling its own Delete, one at a
 * time, with no transaction handling here.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS;

internal class TemporaryGraphicTopoPointsDeleter : ITopoPointsDeleter
{
    public void Delete(Document document, IList<ITopoPoint> topoPoints)
    {
        var existedPoints = topoPoints.Where(x => x.IsRepresentationValid()).ToList();
        foreach (var point in existedPoints)
            point.Delete();
    }
}
