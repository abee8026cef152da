using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementMapper
{
    /// <summary>
    /// A transform is passed with the element.
    /// </summary>
    IList<TopologyCollector> MapElements(Document p0, Element p1, Transform p2);
}
