/*
 * Returns a bool for a list of element ids in a document.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UnrepeatableOpeningsCheckerNS
{
    internal interface IUnrepeatableOpeningsChecker
    {
        bool Check(Document doc, IList<ElementId> elemid);
    }
}
