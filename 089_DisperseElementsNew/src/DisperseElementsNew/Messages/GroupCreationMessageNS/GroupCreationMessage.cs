using System;
using Autodesk.Revit.DB;

namespace DisperseElementsNew.Messages.GroupCreationMessageNS
{
    /// <summary>
    /// The warning shown before the placed elements are joined into a model group: registered at
    /// startup, posted in the group's transaction; cancelling it rolls the transaction back, which
    /// the caller reads as the user's refusal.
    /// </summary>
    public class GroupCreationMessage
    {
        private static readonly FailureDefinitionId Id = new FailureDefinitionId(new Guid("3b4f0c8e-2d6a-5f1e-9c47-8a2e51d6b0f3"));

        public void Register()
        {
            FailureDefinition.CreateFailureDefinition(Id, FailureSeverity.Warning, LocalizationHelper.Translate("Элементы будут объединены в группу."));
        }

        public void Post(Document document)
        {
            document.PostFailure(new FailureMessage(Id));
        }
    }
}
