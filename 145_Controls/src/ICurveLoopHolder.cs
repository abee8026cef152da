using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ICurveLoopHolder
{
    void ManageLoops();
    /// <summary>
    /// The list overload takes loops; the other takes nothing.
    /// </summary>
    void ManageLoops(IList<CurveLoop> p0);
}
