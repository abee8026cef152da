/*
 * Declares and raises a Revit failure for elements whose offset could not be built. Register
 * creates the definition under a fixed GUID, with localized message text and a delete-elements
 * resolution captioned with the skip text. Show posts a FailureMessage with that same id, so
 * Register must have run first. The posted message marks the given ids as failing and offers
 * deleting them as its resolution.
 */
using System;
using System.Collections.Generic;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;
using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Document = Autodesk.Revit.DB.Document;

namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS;

public class ErrorDialogCorruptOffset : IErrorDialogCorruptOffset
{
    private Guid GetGuid() => new Guid("AC77F36C-4D8E-4E36-AE2C-3AE28D318FFE");

    public void Register()
    {
        var multiLanrgManager = IoCContainer.MainResolve<ILocalizationService>();

        var caption = multiLanrgManager.Translate2(MultiLangKey.fdCaptionSkip);
        var mainText = multiLanrgManager.Translate2(MultiLangKey.fdCantOffsetText);
        FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(GetGuid()),
                FailureSeverity.Error,
                mainText)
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
