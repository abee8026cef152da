using System;
using Autodesk.Revit.DB;
using Common = UltimateTopographyEditTool.Common;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Posts a failure message with the add-in's fixed definition id. That definition must already be
/// registered, or the failure cannot be posted.
/// </summary>
internal sealed class FailureReporter : IDocumentInitializer
{
    public Guid GetFailureId()
    {
        return new Guid(Common.EventsClass.FailureCallbackGUID);
    }

    public void InitializeDocument(Document document)
    {
        var failureMessage = new FailureMessage(new FailureDefinitionId(GetFailureId()));
        document.PostFailure(failureMessage);
    }
}
