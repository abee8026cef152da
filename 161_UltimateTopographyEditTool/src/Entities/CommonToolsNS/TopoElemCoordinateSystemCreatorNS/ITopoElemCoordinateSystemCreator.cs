/*
 * Creates an ITopoElemCoordinateSystem for a Revit element, with an optional nullable version
 * number.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElemCoordinateSystemCreatorNS
{
    internal interface ITopoElemCoordinateSystemCreator
    {
        ITopoElemCoordinateSystem Create(Element element, int? version);
    }
}
