using System;
using Autodesk.Revit.DB;
using Common = UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Posts a failure message with the add-in's fixed definition id. The argument-less
/// InitializeDocument registers that definition, which must run before the failure is posted.
/// </summary>
internal sealed class FailureReporter : IDocumentInitializer
{
    public Guid GetFailureId()
    {
        return new Guid(Common.EventsClass.FailureCallbackGUID);
    }

    public void InitializeDocument()
    {
        string message = UltimateTopographyEditTool.IoC.IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.ToposolidNotAllowedInThisVersion);
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(GetFailureId()), FailureSeverity.DocumentCorruption, message);
    }

    public void InitializeDocument(Document document)
    {
        var failureMessage = new FailureMessage(new FailureDefinitionId(GetFailureId()));
        document.PostFailure(failureMessage);
    }
}
