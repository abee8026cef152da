/*
 * Defines and posts an error-level Revit failure that offers to delete unwanted annotations.
 * Initialise registers the definition under a fixed Guid, with a delete-elements resolution. Post
 * builds a message with that same id, attaches a DeleteElements resolution for the ids to remove,
 * highlights a second set of ids and posts the message to the document. Initialise must therefore
 * run before Post.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;


namespace PasteRailing.Messages
{
    public class DeleteAnnotationsMessage
    {
        public static Guid Guid => new Guid("c62abe83-1277-4e6c-b4d8-4fcdc7d75390");

        public DeleteAnnotationsMessage() { }

        public static void Initialise()
        {
            FailureDefinitionId failId = new FailureDefinitionId(Guid);

            FailureDefinition failDef = FailureDefinition.CreateFailureDefinition(
                    failId,
                    FailureSeverity.Error,
                    TranslationLoader.Translate("Ошибка при создании дебордов! Появились лишние аннотации."));

            failDef.AddResolutionType(
                FailureResolutionType.DeleteElements,
                TranslationLoader.Translate("Удалить аннотации."),
                typeof(DeleteElements));
        }

        public static void Post(Document doc, IList<ElementId> elemIdsForDelete, IList<ElementId> elemIdsForHighlite)
        {
            var failid = new FailureDefinitionId(Guid);
            var failmess = new FailureMessage(failid);

            failmess.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elemIdsForDelete));

            failmess.SetFailingElements(elemIdsForHighlite);

            doc.PostFailure(failmess);
        }
    }
}
