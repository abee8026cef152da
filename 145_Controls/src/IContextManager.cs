using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface IContextManager
{
    void ManageContext(Document p0);
    /// <summary>
    /// The overload with no arguments returns items.
    /// </summary>
    IList<ContextItem> ManageContext();
}
