/*
 * Declares building a list of CadElement objects for a Revit Document from a list of
 * VisibilityResult sets.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.CadReferenceSorterNS
{
    internal interface ICadElementFactory
    {
        IList<CadElement> Create(Document doc, IList<VisibilityResult> sets);
    }
}
