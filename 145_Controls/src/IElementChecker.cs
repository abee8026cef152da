using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementChecker
{
    /// <summary>
    /// Returns one result for the whole id list.
    /// </summary>
    bool CheckElements(Document p0, IList<ElementId> p1);
}
