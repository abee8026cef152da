/*
 * Post takes a Document and a TopoElemType value and returns nothing. Init takes no arguments.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS
{
    internal interface INoPointsInReferenceSurfaceMessage
    {
        void Init();

        void Post(Document doc, TopoElemType topoElemType);
    }
}
