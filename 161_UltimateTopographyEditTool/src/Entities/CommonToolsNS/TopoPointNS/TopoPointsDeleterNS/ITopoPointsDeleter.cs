/*
 * Deletes a list of ITopoPoint objects within a given Revit Document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsDeleterNS
{
    internal interface ITopoPointsDeleter
    {
        void Delete(Document document, IList<ITopoPoint> topoPoints);
    }
}
