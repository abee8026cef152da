/*
 * Defines and posts a Revit failure raised when an opening cannot be created. Register builds an
 * Error-severity failure definition with the translated opening message and a delete-elements
 * resolution captioned with the translated skip text. Show posts a failure message under the same
 * GUID, marking the given ids as failing. Revit accepts new failure definitions only at
 * application startup, so Register belongs there and must come before any Show.
 */
namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS
{
    using System;
    using System.Collections.Generic;
    using Common.MultilangManagerNS;
    using Autodesk.Revit.DB;
    using IoC;

    /// <summary>
    ///     Диалоговое сообщение-ошибка. При невозможности создать или отредактировать CurbReveal
    /// </summary>
    public class ErrorDialogCorruptOpening : IErrorDialogCorruptOpening
    {
        public ErrorDialogCorruptOpening()
        {
        }

        /// <summary>
        /// The same GUID ties the definition made in Register to messages posted by Show.
        /// </summary>
        private Guid GetPostRequestGuid()
        {
            return new Guid("C4E1DFC8-58B1-4181-B3A1-1CC62A24D941");
        }

        public void Register()
        {
            var mlm = IoCContainer.MainResolve<IMultiLangService>();
            string mainText = mlm.GetKeyTranslation(MultiLangKey.fdCantCreateOpeningText);
            string ignoreResolutionText = mlm.GetKeyTranslation(MultiLangKey.fdCaptionSkip);
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(GetPostRequestGuid()), FailureSeverity.Error, mainText)
                .AddResolutionType(FailureResolutionType.DeleteElements, ignoreResolutionText, typeof(DeleteElements));
        }

        public void Show(Document doc, IList<ElementId> idsToShow)
        {
            var failureMessage = new FailureMessage(new FailureDefinitionId(GetPostRequestGuid()));
            // Picking this resolution in the failure dialog deletes every id in idsToShow.
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, idsToShow));
            failureMessage.SetFailingElements(idsToShow);
            doc.PostFailure(failureMessage);
        }
    }
}
