/*
 * Mark takes a list of elements, and GetMarkedCurves returns curves for a given Document.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS.SketchPreviewMarkStorage
{
    internal interface ISketchPreviewMarkStorage
    {
        void Mark(IList <Element> elems);

        IList <Curve> GetMarkedCurves(Document doc);
    }
}
