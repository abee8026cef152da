/*
 * Declares and raises the Revit failure used when an opening could not be created. Register builds
 * an error-severity definition under a fixed GUID, with localized text and a DeleteElements
 * resolution captioned with the skip text. Show must come after it, since it posts a
 * FailureMessage that references the same id. That message lists idsToShow as failing elements,
 * and its resolution deletes exactly those elements.
 */
using System;
using System.Collections.Generic;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;
using Autodesk.Revit.DB;
using Document = Autodesk.Revit.DB.Document;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS;

public class ErrorDialogCorruptOpening : IErrorDialogCorruptOpening
{
    private Guid GetGuid() => new Guid("B3414B72-8E74-431C-8405-B271A756F1B1");

    public void Register()
    {
        var localizationService = IoCContainer.MainResolve<ILocalizationService>();
        var text = localizationService.Translate2(MultiLangKey.fdCantCreateOpeningText);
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
