/*
 * Declares creating an IHighlightElement from a Reference, with the Revit Document passed
 * separately through Init.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS
{
    internal interface IHighlightElementFactory
    {
        IHighlightElement Create(Reference reference);
        void Init(Document doc);
    }
}
