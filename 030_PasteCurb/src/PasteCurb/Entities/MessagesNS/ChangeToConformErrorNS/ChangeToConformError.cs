/*
 * Registers and posts an error failure with localized message and resolution text. Its
 * DeleteElements resolution removes an element that WarningTools creates for that purpose.
 * Initialise must have registered the GUID before Post builds a message from it.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Entities.MessagesNS.ChangeToConformErrorNS;

public class ChangeToConformError : IChangeToConformError, IRevitWarningMessage
{
    private Guid guid()
    {
        return new Guid("531f0e16-6be6-4f43-9121-07ab5b915821");
    }

    public void Initialise()
    {
        var langManager = IoCContainer.MainResolve<IMultiLangService>();

        var message = langManager.GetLocalText(MultiLangKey.fdGeometryIsTooComplexText);
        var text = langManager.GetLocalText(MultiLangKey.fdSetToConformText);

        // Revit accepts new failure definitions only while the application is starting up, so this
        // belongs in startup code.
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
        doc.PostFailure(failureMessage);
    }
}
