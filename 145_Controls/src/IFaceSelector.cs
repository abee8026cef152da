using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal interface IFaceSelector
{
    /// <summary>
    /// Picks from the UI document using points.
    /// </summary>
    IList<IPanelState> SelectFaces(UIDocument p0, IList<XYZ> p1);
}
