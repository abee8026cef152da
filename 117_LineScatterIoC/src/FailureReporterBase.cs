using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Posts the tool's result failure (FailureReporter2 in the container).
/// </summary>
internal interface FailureReporterBase
{
    void PostWarning(Document doc);

    void RegisterFailureDefinition();
}
