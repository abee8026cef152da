/*
 * Declares and raises the Revit failure used when a railing could not be created. Register defines
 * an error under a fixed GUID with localized text and a resolution type that deletes elements,
 * captioned with the skip text. Show depends on that definition already existing. It posts a
 * message for idsToShow that names them as failing and attaches a DeleteElements resolution for
 * the same ids.
 */
using System;
using System.Collections.Generic;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.DB.Document;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS;

public class ErrorDialogCorruptRailing : IErrorDialogCorruptRailing
{
    private Guid GetGuid() => new Guid("E8C94DA6-2A71-4075-95C3-41779108C174");

    public void Register()
    {
        var localizationService = IoCContainer.MainResolve<ILocalizationService>();
        var text = localizationService.Translate2(MultiLangKey.fdCantCreateRailingText);
        var caption = localizationService.Translate2(MultiLangKey.fdCaptionSkip);
        FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(GetGuid()),
                FailureSeverity.Error,
                text)
           .AddResolutionType(
                FailureResolutionType.DeleteElements,
                caption,
                typeof(DeleteElements));
    }

    public void Show(Document doc, IList<ElementId> idsToShow)
    {
        var message = new FailureMessage(new FailureDefinitionId(GetGuid()));

        message.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, idsToShow));

        message.SetFailingElements(idsToShow);
        doc.PostFailure(message);
    }
}
