using Autodesk.Revit.UI;

internal interface IApplicationContextFactory
{
  TypeLevelResult GetContext(UIApplication uiApp);
}
