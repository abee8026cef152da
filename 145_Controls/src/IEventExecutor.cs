using Autodesk.Revit.UI;

internal interface IEventExecutor
{
    void Execute(UIApplication p0);
    void Execute();
    /// <summary>
    /// Execute and cancel form a pair.
    /// </summary>
    void Cancel();
}
