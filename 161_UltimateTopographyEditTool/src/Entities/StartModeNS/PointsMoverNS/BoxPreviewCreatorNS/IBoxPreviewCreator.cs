/*
 * Declares a box preview created from a Document and either Elements or IHighlightElement items.
 * It is moved by a pair of XYZ points, can be reset, and reports its ElementIds through
 * GetDirShapeIds.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS.BoxPreviewCreatorNS
{
    interface IBoxPreviewCreator
    {
        void CreatePreview(Document doc, IList<Element> element);
        void MovePreview(XYZ firstPoint, XYZ secondPoint);
        void Reset();
        IList<ElementId> GetDirShapeIds();
        void CreatePreview(Document doc, IList<IHighlightElement> topoElements);
    }
}
