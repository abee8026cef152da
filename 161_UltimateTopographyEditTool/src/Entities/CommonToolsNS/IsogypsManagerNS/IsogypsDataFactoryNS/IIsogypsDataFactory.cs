/*
 * IsogypsData takes a Document, a type ElementId and integer minimum and maximum elevations, and
 * returns a list of IsogypsData.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS
{
    internal interface IIsogypsDataFactory
    {
        IList<IsogypsData> IsogypsData ( Document document , ElementId typeId , int minElevation , int maxElevation );
    }
}
