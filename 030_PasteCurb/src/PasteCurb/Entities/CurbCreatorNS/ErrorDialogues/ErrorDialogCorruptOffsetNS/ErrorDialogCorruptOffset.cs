/*
 * Defines and posts a Revit failure for an offset that cannot be applied. Register creates an
 * Error-severity failure definition with translated text and a delete-elements resolution labelled
 * with the translated skip caption. Show posts a message with that definition for the given
 * element ids. Both use the same fixed GUID, so Register must have run before Show posts.
 */
namespace PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS
{
    using System;
    using System.Collections.Generic;
    using Common.MultilangManagerNS;
    using Autodesk.Revit.DB;
    using IoC;

    /// <summary>
    ///     Диалоговое сообщение-ошибка. При невозможности создать или отредактировать CurbReveal
    /// </summary>
    public class ErrorDialogCorruptOffset : IErrorDialogCorruptOffset
    {
        public ErrorDialogCorruptOffset()
        {
        }

        /// <summary>
        /// Must return the same value on every call, because Show finds the definition created in
        /// Register by this id.
        /// </summary>
        private Guid GetPostRequestGuid()
        {
            return new Guid("D3DBB2FD-9182-45F8-A9FA-7E7CB895E034");
        }

        public void Register()
        {
            var mlm = IoCContainer.MainResolve<IMultiLangService>();
            string ignoreResolutionText = mlm.GetKeyTranslation(MultiLangKey.fdCaptionSkip);
            string mainText = mlm.GetKeyTranslation(MultiLangKey.fdCantOffsetText);
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(GetPostRequestGuid()), FailureSeverity.Error, mainText)
                .AddResolutionType(FailureResolutionType.DeleteElements, ignoreResolutionText, typeof(DeleteElements));
        }

        public void Show(Document doc, IList<ElementId> idsToShow)
        {
            var failureMessage = new FailureMessage(new FailureDefinitionId(GetPostRequestGuid()));
            // The resolution deletes exactly the listed ids, so choosing skip in Revit's failure
            // dialog removes those elements.
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, idsToShow));
            failureMessage.SetFailingElements(idsToShow);
            doc.PostFailure(failureMessage);
        }
    }
}
