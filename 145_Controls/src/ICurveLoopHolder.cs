using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface ICurveLoopHolder
{
    void ManageLoops();
    /// <summary>
    /// The list overload takes loops; the other takes nothing.
    /// </summary>
    void ManageLoops(IList<CurveLoop> p0);
}
