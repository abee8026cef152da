using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IDocumentUpdater
{
    /// <summary>
    /// Three overloads: elements, a point pair, or panel states.
    /// </summary>
    void ApplyUpdate(Document p0, IList<Element> p1);
    void ApplyUpdate(XYZ p0, XYZ p1);
    void ApplyUpdate(Document p0, IList<IPanelState> p1);
}
