/*
 * Registers and posts an error failure about a railing host, resolved by deleting an element
 * created by WarningTools. Unlike the conform message, it marks the passed ids as failing elements
 * so that Revit highlights them. Initialise registers the GUID that Post later uses.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;

public class TessellateToLineMessage : ITessellateToLineMessage, IRevitWarningMessage
{
    private Guid guid()
    {
        return new Guid("2e5e0d45-10d9-4fbd-aa89-d0ecc9e644bf");
    }

    public void Initialise()
    {
        var langManager = IoCContainer.MainResolve<IMultiLangService>();

        var message = langManager.GetLocalText(MultiLangKey.fdUnableSetRailingHostText);
        var text = langManager.GetLocalText(MultiLangKey.fdCaptionConvertBoundary);

        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(guid()),
            FailureSeverity.Error, message)
            .AddResolutionType(FailureResolutionType.DeleteElements, text, typeof(DeleteElements));
    }

    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        var elemToDelete = WarningTools.CreateElemToDelete(doc);
        var failureMessage = new FailureMessage(new FailureDefinitionId(guid()));
        failureMessage.AddResolution(FailureResolutionType.DeleteElements,
            DeleteElements.Create(doc, elemToDelete.Id));
        // These ids are shown to the user as the elements the error refers to.
        failureMessage.SetFailingElements(idsToHighlight);
        doc.PostFailure(failureMessage);
    }
}
