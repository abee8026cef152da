using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IFaceSelector
{
    /// <summary>
    /// Picks from the UI document using points.
    /// </summary>
    IList<IPanelState> SelectFaces(UIDocument p0, IList<XYZ> p1);
}
