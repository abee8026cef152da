using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal interface IViewRefresher
{
    void RefreshView(UIDocument p0);
    void RefreshView();
    /// <summary>
    /// Overloads take a UI document, nothing, or points.
    /// </summary>
    void RefreshView(IList<XYZ> p0);
}
