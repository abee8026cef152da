using Autodesk.Revit.UI;

internal interface IVersionGate
{
    void CheckVersion(UIControlledApplication application);
}
