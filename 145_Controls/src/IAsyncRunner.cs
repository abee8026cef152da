using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IAsyncRunner
{
    /// <summary>
    /// Start, complete and cancel each take their own callback.
    /// </summary>
    void RunTask(TaskHandle p0);
    TaskHandle RunTask();
    void RunTask(Action p0);
    void OnStart(Action p0);
    void OnComplete(Action p0);
    void OnCancel(Action p0);
}
