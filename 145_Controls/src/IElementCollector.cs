using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IElementCollector
{
    void CollectElements(IList<Element> p0);
    /// <summary>
    /// The document overload returns curves.
    /// </summary>
    IList<Curve> CollectElements(Document p0);
}
