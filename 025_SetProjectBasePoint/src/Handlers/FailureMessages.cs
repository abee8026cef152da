/*
 * Registers a Revit error-severity failure definition and posts failure messages against it,
 * marking the given elements as the failing ones. Both methods use the same Guid, so
 * RegisterShowWrongElementsMessage must run before CreateShowWrongElementsMessage posts anything.
 */
namespace SetProjectBasePoint.Handlers {

    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using System;

    public static class FailureMessages {
        public static void RegisterShowWrongElementsMessage() {
            Guid guid = new Guid("9623638f-e003-44ef-913c-7faaafd90c2e");
            FailureDefinitionId failureDefId = new FailureDefinitionId(guid);

            FailureDefinition.CreateFailureDefinition(
                failureDefId,
                FailureSeverity.Error,
                "Fail to move project base point.");
        }

        public static void CreateShowWrongElementsMessage(
            Document _doc,
            IList<ElementId> ids) {
            // A new FailureDefinitionId built from the same Guid refers to the definition
            // registered above.
            var message = new FailureMessage(new FailureDefinitionId(new Guid("9623638f-e003-44ef-913c-7faaafd90c2e")));
            message.SetFailingElements(ids);

            FailureResolution delete = DeleteElements.Create(_doc, ids);

            _doc.PostFailure(message);
        }
    }
}
