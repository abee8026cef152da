using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementChecker
{
    /// <summary>
    /// Returns one result for the whole id list.
    /// </summary>
    bool CheckElements(Document p0, IList<ElementId> p1);
}
