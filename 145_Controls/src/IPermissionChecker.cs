using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal interface IPermissionChecker
{
    /// <summary>
    /// Modify and apply checks take the same arguments.
    /// </summary>
    bool CanModify(UIApplication p0, IList<BoundaryLoop> p1);
    bool CanApply(UIApplication p0, IList<BoundaryLoop> p1);
}
