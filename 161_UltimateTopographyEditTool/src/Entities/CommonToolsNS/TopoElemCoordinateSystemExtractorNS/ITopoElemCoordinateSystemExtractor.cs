/*
 * A Get and Save pair that reads and writes an ITopoElemCoordinateSystem for an element, both
 * taking the same nullable version.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemExtractorNS
{
    internal interface ITopoElemCoordinateSystemExtractor
    {
        ITopoElemCoordinateSystem Get(Element element, int? version);

        void Save(Element element, ITopoElemCoordinateSystem coordinateSystem, int? version);
    }
}
