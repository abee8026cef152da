using Autodesk.Revit.UI;

/// <summary>
/// The host polls IsFinished to know when Execute no longer needs to run.
/// </summary>
internal interface IRunnable
{
  void Execute(UIApplication uiApp);
  bool IsFinished();
}
