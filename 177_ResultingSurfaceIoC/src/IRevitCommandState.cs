using Autodesk.Revit.UI;

/// <summary>
/// Command state that can report availability and run.
/// </summary>
internal interface IRevitCommandState
{
    void Run(UIApplication application);

    bool Run();

    bool IsAvailable();
}
