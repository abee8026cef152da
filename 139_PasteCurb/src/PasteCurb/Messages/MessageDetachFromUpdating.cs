/*
 * Defines and posts a Revit error failure whose only resolution deletes an element. Initialise
 * registers the definition under a fixed id with translated text, and it must run before
 * PostAndCreateFakeTopo. That method creates an element through WarningTools and posts the
 * failure, so resolving it deletes that element.
 */
using System;
using Autodesk.Revit.DB;
using PasteCurb.Common;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.MessagesNS;
using PasteCurb.IoC;
using DeleteElements = Autodesk.Revit.DB.DeleteElements;

namespace PasteCurb.Messages
{
    public class MessageDetachFromUpdating
    {
        public MessageDetachFromUpdating()
        {
        }

        /// <summary>
        /// Shared by the registered definition and every posted message, so Revit can match the
        /// two.
        /// </summary>
        public static Guid Guid { get; } = new Guid("4C763ABE-C485-4F08-9008-E6AF32224535");

        public static void Initialise()
        {
            var multiLanguageManager = IoCContainer.MainResolve<ILocalizationService>();

            var mes = multiLanguageManager.Translate2(MultiLangKey.fdRailingIsDynamicallyUpdatedText);
            var caption = multiLanguageManager.Translate2(MultiLangKey.fdCaptionDetach);

            FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(Guid),
                    FailureSeverity.Error,
                        mes)
                            .AddResolutionType(FailureResolutionType.DeleteElements, caption, typeof(DeleteElements));
        }

        public static void PostAndCreateFakeTopo(Document doc)
        {
            var elementToDelete = WarningTools.CreateElemToDelete(doc);

            var failureMessage = new FailureMessage(new FailureDefinitionId(Guid));
            failureMessage.AddResolution(FailureResolutionType.DeleteElements,
                DeleteElements.Create(doc, elementToDelete.Id));

            doc.PostFailure(failureMessage);
        }
    }
}
