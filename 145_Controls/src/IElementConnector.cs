using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IElementConnector
{
    void ConnectElements(Element p0, Element p1);
    void ConnectElements();
    /// <summary>
    /// Connect and disconnect take the same document and id list.
    /// </summary>
    void ConnectElements(Document p0, IList<ElementId> p1);
    void DisconnectElements(Document p0, IList<ElementId> p1);
}
