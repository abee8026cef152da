/*
 * Groups visibility results by the import instance they refer to and wraps each group in one
 * CadElement built against the given document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.Compareres;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CadVisibilityDefinerNS.CadReferenceSorterNS;

internal class CadElementFactory : ICadElementFactory
{
    public IList<CadElement> Create(Document doc, IList<VisibilityResult> sets)
    {
        // The ReferenceComparer decides which references count as the same instance, so each
        // instance gives exactly one group.
        return sets.GroupBy(x => x.ImportInstanceReference, new Common.Compareres.ReferenceComparer())
            .ToList()
            .Select(s => new CadElement(doc, s))
            .ToList();
    }
}
