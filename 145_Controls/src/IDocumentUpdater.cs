using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IDocumentUpdater
{
    /// <summary>
    /// Three overloads: elements, a point pair, or panel states.
    /// </summary>
    void ApplyUpdate(Document p0, IList<Element> p1);
    void ApplyUpdate(XYZ p0, XYZ p1);
    void ApplyUpdate(Document p0, IList<IPanelState> p1);
}
