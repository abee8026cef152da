using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IViewRefresher
{
    void RefreshView(UIDocument p0);
    void RefreshView();
    /// <summary>
    /// Overloads take a UI document, nothing, or points.
    /// </summary>
    void RefreshView(IList<XYZ> p0);
}
