using Autodesk.Revit.UI;

/// <summary>
/// Runs the editing session on the host application.
/// </summary>
internal sealed class ApplicationSetup
{
    private readonly BaseTask _task;

    public ApplicationSetup(BaseTask task)
    {
        _task = task;
    }

    public void InitServerThread(UIApplication application)
    {
        _task.RunInTransactionGroup(application);
    }
}
