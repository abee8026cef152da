using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IContextManager
{
    void ManageContext(Document p0);
    /// <summary>
    /// The overload with no arguments returns items.
    /// </summary>
    IList<ContextItem> ManageContext();
}
