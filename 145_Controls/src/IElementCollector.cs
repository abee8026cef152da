using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementCollector
{
    void CollectElements(IList<Element> p0);
    /// <summary>
    /// The document overload returns curves.
    /// </summary>
    IList<Curve> CollectElements(Document p0);
}
