using Autodesk.Revit.UI;

internal interface ExternalCommandBase
{
    ConversionContext ShowOptionsDialog(UIApplication uiapp);
}
