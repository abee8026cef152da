using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.MessagesNS;
using PasteCurb.IoC;

namespace PasteCurb.Messages
{
    /// <summary>
    /// Error for railings whose host could not be set; accepting it retries the creation.
    /// </summary>
    public class MessageFailSetHost
    {
        public static Guid Guid { get; } = new Guid("C489FCC4-9D12-49F5-8864-5F50B32F2BC8");

        /// <summary>
        /// Failure definitions are registered at application start, before any Post.
        /// </summary>
        public static void Initialise()
        {
            var multiLanguageManager = IoCContainer.MainResolve<ILocalizationService>();

            var mes = multiLanguageManager.Translate2(MultiLangKey.fdCantSetHostText);
            var caption = multiLanguageManager.Translate2(MultiLangKey.fdCaptionRestoreHost);

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Error, mes)
                .AddResolutionType(FailureResolutionType.DeleteElements, caption, typeof(DeleteElements));
        }

        /// <summary>
        /// The resolution deletes a helper element, so that accepting it lets the transaction commit;
        /// the given elements are shown as failing.
        /// </summary>
        public static void Post(Document doc, IList<ElementId> failingIds)
        {
            var elementToDelete = WarningTools.CreateElemToDelete(doc);

            var failureMessage = new FailureMessage(new FailureDefinitionId(Guid));
            failureMessage.AddResolution(FailureResolutionType.DeleteElements,
                DeleteElements.Create(doc, elementToDelete.Id));
            failureMessage.SetFailingElements(failingIds);

            doc.PostFailure(failureMessage);
        }
    }
}
