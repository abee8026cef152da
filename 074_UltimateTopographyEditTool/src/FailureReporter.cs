using System;
using Autodesk.Revit.DB;
using Common = UltimateTopographyEditTool.Common;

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
