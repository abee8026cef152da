/*
 * Returns an IConnectedElementFactory for a picked Reference; that factory's Create then turns a
 * reference into lists of references.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    internal interface IConnectedElementFactoriesFactory
    {
        IConnectedElementFactory GetFactory(Reference reference);
    }
}
