namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.UI;

/// <summary>
/// The host polls IsFinished to know when Execute no longer needs to run.
/// </summary>
internal interface IRunnable
{
  void Execute(UIApplication uiApp);
  bool IsFinished();
}
