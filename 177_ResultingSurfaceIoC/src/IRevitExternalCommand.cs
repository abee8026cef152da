using Autodesk.Revit.UI;

/// <summary>
/// Command with two entry points, one taking the application and one without arguments.
/// </summary>
internal interface IRevitExternalCommand
{
    void Execute(UIApplication application);

    bool Execute();
}
