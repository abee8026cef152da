using System;
using Autodesk.Revit.DB;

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
