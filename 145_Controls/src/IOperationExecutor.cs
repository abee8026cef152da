using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Structure;

internal interface IOperationExecutor : IDisposable
{
    /// <summary>
    /// Also disposable, so callers release it after use.
    /// </summary>
    void ExecuteOperation(UIApplication p0, IList<ElementId> p1, IList<XYZ> p2, Controls.MergeMode p3);
}
