/*
 * Registers a warning-severity failure definition with localized text under a fixed GUID, then
 * posts failure messages with that same id to a document. RegisterFailure must have run before
 * PostWarning, because the posted message refers to the registered definition.
 */
using System;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Entities.MultilangManagerNS;
using FloorToToposolidConverter.IoC;
internal sealed class OpeningSplitWarning : IRibbonBuilder
{
    private Guid GetGuid()
    {
        return new Guid("6fa7f2ad-1357-4b4d-ab92-be072368f77a");
    }
    public void RegisterFailure()
    {
        var id = new FailureDefinitionId(GetGuid());
        var text = IoCContainer.MainResolve<ILocalizer>()
            .Translate2(MultiLangKey.MsgOpeningsWereMadeBySplit);
        FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, text);
    }
    public void PostWarning(Document doc)
    {
        try
        {
            var id = new FailureDefinitionId(GetGuid());
            var message = new FailureMessage(id);
            doc.PostFailure(message);
        }
        catch
        {
            //there are states where the message cannot be posted. ignore those
        }
    }
}
