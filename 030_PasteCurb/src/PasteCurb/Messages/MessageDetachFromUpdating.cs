/*
 * Defines and posts a Revit failure with a fixed id: Initialise registers it as an error with
 * localised text and a DetachElements resolution, and PostAndCreateFakeTopo creates an element and
 * posts the failure with a resolution that deletes that element.
 */
using System;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.MessagesNS;
using PasteCurb.Entities.StoragesClearerNS;
using PasteCurb.IoC;
using Autodesk.Revit.DB;

namespace PasteCurb.Messages
{
    public class MessageDetachFromUpdating
    {
        public MessageDetachFromUpdating() { }
        /// <summary>
        /// A new Guid object on every read but always the same value, so the definition and every
        /// posted message share one id.
        /// </summary>
        public static Guid Guid => new Guid("0A641351-BAB8-4A47-A294-E419EC128AF2");

        public static void Initialise()
        {
            var messageBuilder = IoCContainer
                                .MainResolve<IMultiLangService>();

            var description = messageBuilder
                             .BuildMessage(MultiLangKey.fdRailingIsDynamicallyUpdatedText);
            var caption     = messageBuilder
                             .BuildMessage(MultiLangKey.fdCaptionDetach);

            // Posting a FailureMessage with this id needs the definition to exist, so Initialise
            // must run before PostAndCreateFakeTopo.
            var failDef = FailureDefinition.CreateFailureDefinition(
                    new FailureDefinitionId(Guid), FailureSeverity.Error, description)
               .AddResolutionType(FailureResolutionType.DetachElements, caption, typeof(DeleteElements));
        }

        public static void PostAndCreateFakeTopo(Document doc)
        {
            var elemToDelete = WarningTools.CreateElemToDelete(doc);
            var failureMessage = new FailureMessage(new FailureDefinitionId(Guid));
            failureMessage.AddResolution(
                FailureResolutionType.DetachElements,
                DeleteElements.Create(doc, elemToDelete.Id));
            doc.PostFailure(failureMessage);
        }
    }
}
