using Autodesk.Revit.UI;
namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The version of the running host.
/// </summary>
internal interface IRevitVersionDetector
{
    void ReadRevitVersion(UIApplication uiApplication);

    bool IsRevit2021OrLater();
}
