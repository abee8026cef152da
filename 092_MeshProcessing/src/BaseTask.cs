using Autodesk.Revit.UI;

/// <summary>
/// A whole editing session on the host application, run as one undo step.
/// </summary>
internal interface BaseTask
{
    void RunInTransactionGroup(UIApplication uIApplication);
}
