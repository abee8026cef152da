/*
 * Defines and posts a Revit failure raised when a railing cannot be created. Register creates an
 * Error-severity failure definition holding the translated railing message and a delete-elements
 * resolution with the translated skip caption. Show posts a message for that definition against
 * the given element ids. Register must run first, during application startup, because Show looks
 * the definition up by the shared GUID.
 */
namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS
{
    using System;
    using System.Collections.Generic;
    using Common.MultilangManagerNS;
    using Autodesk.Revit.DB;
    using IoC;

    /// <summary>
    ///     Диалоговое сообщение-ошибка. При невозможности создать или отредактировать CurbReveal
    /// </summary>
    public class ErrorDialogCorruptRailing : IErrorDialogCorruptRailing
    {
        public ErrorDialogCorruptRailing()
        {
        }

        /// <summary>
        /// Returns the fixed id shared by Register and Show, and it must stay the same between
        /// them.
        /// </summary>
        private Guid GetPostRequestGuid()
        {
            return new Guid("838E233A-F79F-4F85-84BA-916BF4244BFF");
        }

        public void Register()
        {
            var mlm = IoCContainer.MainResolve<IMultiLangService>();
            string mainText = mlm.GetKeyTranslation(MultiLangKey.fdCantCreateRailingText);
            string ignoreResolutionText = mlm.GetKeyTranslation(MultiLangKey.fdCaptionSkip);
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(GetPostRequestGuid()), FailureSeverity.Error, mainText)
                .AddResolutionType(FailureResolutionType.DeleteElements, ignoreResolutionText, typeof(DeleteElements));
        }

        public void Show(Document doc, IList<ElementId> idsToShow)
        {
            var failureMessage = new FailureMessage(new FailureDefinitionId(GetPostRequestGuid()));
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, idsToShow));
            // The failing ids are highlighted in the dialog and are the same ones the delete
            // resolution removes.
            failureMessage.SetFailingElements(idsToShow);
            doc.PostFailure(failureMessage);
        }
    }
}
