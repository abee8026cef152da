/*
 * Registers and posts an error-severity failure whose resolution deletes a helper element.
 * Initialise must run first: it creates the definition under a fixed GUID with a localized caption
 * and resolution text. Post then creates an element through WarningTools, attaches a
 * DeleteElements resolution for it and posts the message.
 */
using System;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Dependency;
using PasteCurb.IoC;
using System.Collections.Generic;

namespace PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;

public class ChangeToConformError : IChangeToConformError, IRevitWarningMessage
{
    #region Implementation of IMessage

    /// <summary>
    /// Initialise and Post both use this GUID, so the posted message matches the registered
    /// definition.
    /// </summary>
    private Guid GetId()
        => new("098DA8FC-8C55-42B7-B686-AC44B48B4E3F");

    public void Initialise()
    {
        var multiLangMan = IoCContainer.MainResolve<ILocalizationService>();
        var caption = multiLangMan.Translate2(MultiLangKey.fdGeometryIsTooComplexText);
        var result = multiLangMan.Translate2(MultiLangKey.fdSetToConformText);
        FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(GetId()),
            FailureSeverity.Error,
            caption
        ).AddResolutionType(FailureResolutionType.DeleteElements, result, typeof(DeleteElements));
    }

    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        // The DeleteElements resolution needs a target, and the element created here is that
        // target.
        var elemToDel = WarningTools.CreateElemToDelete(doc);
        var failMessage = new FailureMessage(new FailureDefinitionId(GetId()));
        failMessage.AddResolution(FailureResolutionType.DeleteElements,
            DeleteElements.Create(doc, elemToDel.Id));
        doc.PostFailure(failMessage);
    }

    #endregion
}
