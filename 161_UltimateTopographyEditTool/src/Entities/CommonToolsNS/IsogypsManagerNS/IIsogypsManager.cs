/*
 * Init takes a Document, and GetIsogypsData returns a list of IsogypsData for a type ElementId.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS
{
    internal interface IIsogypsManager
    {
        void Init ( Document document );
        
        IList<IsogypsData> GetIsogypsData(ElementId typeId);
    }
}
