/*
 * Declares Get, returning a curve list for an element id in a Document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS
{
    internal interface ICreasesExtractor
    {
        IList<Curve> Get(Document doc, ElementId iniId);
    }
}
