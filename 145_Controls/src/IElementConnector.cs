using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
