/*
 * Delete takes a Document, a main line list and a second line list, and returns a Line list.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.OverlayLinesDeleterNS
{
    internal interface IOverlayLinesDeleter
    {
        IList<Line> Delete(Autodesk.Revit.DB.Document doc, IList<Line> mainLines, IList<Line> liesToProceed);
    }
}
