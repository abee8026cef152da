using Autodesk.Revit.UI;

internal interface IApplicationInitializer2
{
  void Initialize(UIControlledApplication application);
}
