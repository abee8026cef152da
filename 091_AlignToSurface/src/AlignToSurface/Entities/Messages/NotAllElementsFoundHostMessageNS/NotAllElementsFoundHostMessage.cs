namespace AlignToSurface.Entities.Messages.NotAllElementsFoundHostMessageNS
{
    using System;
    using Autodesk.Revit.DB;
    using MultilangManagerNS;
    using Tools;

    /// <summary>
    /// A warning of the host's failure system, under the tool's own id (ProjectGuid.HostDoesntFound), in the language of the start.
    /// </summary>
    internal class NotAllElementsFoundHostMessage : INotAllElementsFoundHostMessage
    {
        private readonly IMultiLangManager _multiLangManager;

        public NotAllElementsFoundHostMessage(IMultiLangManager multiLangManager)
        {
            this._multiLangManager = multiLangManager;
        }

        private static FailureDefinitionId Id => new FailureDefinitionId(new Guid(ProjectGuid.HostDoesntFound));

        public void Init()
        {
            FailureDefinition.CreateFailureDefinition(Id, FailureSeverity.Warning,
                this._multiLangManager.Translate2(MultiLangKey.MsgNotAllElementsFoundHost));
        }

        /// <summary>
        /// Posts in the open transaction, or in one of its own when none is open (the selection posts it after its group).
        /// </summary>
        public void Post(Document document)
        {
            if (document.IsModifiable)
            {
                document.PostFailure(new FailureMessage(Id));
                return;
            }

            using (var transaction = new Transaction(document, this._multiLangManager.Translate2(MultiLangKey.TransactAlignToSurface)))
            {
                transaction.Start();
                document.PostFailure(new FailureMessage(Id));
                transaction.Commit();
            }
        }
    }
}
