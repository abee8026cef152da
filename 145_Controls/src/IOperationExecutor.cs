using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IOperationExecutor : IDisposable
{
    /// <summary>
    /// Also disposable, so callers release it after use.
    /// </summary>
    void ExecuteOperation(UIApplication p0, IList<ElementId> p1, IList<XYZ> p2, Controls.MergeMode p3);
}
