using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IViewElementCopier
{
    /// <summary>
    /// Copies ids into the view list with an extra id.
    /// </summary>
    void CopyToViews(Document p0, IList<View> p1, IList<ElementId> p2, ElementId p3);
    void CopyToViews(BuiltInCategory p0);
    void CopyToViews(ElementId p0);
    /// <summary>
    /// The removal partner for the id overload.
    /// </summary>
    void RemoveFromViews(ElementId p0);
    void CopyToViews(ElementId p0, View p1);
}
