using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IPermissionChecker
{
    /// <summary>
    /// Modify and apply checks take the same arguments.
    /// </summary>
    bool CanModify(UIApplication p0, IList<BoundaryLoop> p1);
    bool CanApply(UIApplication p0, IList<BoundaryLoop> p1);
}
