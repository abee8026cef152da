/*
 * Saves a list of XYZ coordinates per Revit Document and reads that list back for the same
 * document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS
{
    internal interface ITopoPointsStorage
    {
        void Save(Document document, IList<XYZ> coordiantes);

        IList<XYZ> Get(Document document);
    }
}
