/*
 * Posts a cannot-rebuild-openings message for the given element ids inside a transaction group
 * that is always rolled back. This means the model is left unchanged. Check stores the document
 * and opens the group. PostMessage then commits an inner transaction after posting the message,
 * and the result depends on that commit's status. An empty id list skips all of this and returns
 * true.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UnrepeatableOpeningsCheckerNS
{
    internal class UnrepeatableOpeningsChecker : IUnrepeatableOpeningsChecker
    {
        private readonly ICutManager _cutManager;
        private readonly ICanNotRebuildOpeningsMessage _canNotRebuildOpeningsMessage;

        private Document _doc;

        public UnrepeatableOpeningsChecker(ICutManager cutManager, ICanNotRebuildOpeningsMessage canNotRebuildOpeningsMessage)
        {
            _cutManager = cutManager;
            _canNotRebuildOpeningsMessage = canNotRebuildOpeningsMessage;
        }

        public bool Check(Document doc, IList<ElementId> failingIds)
        {
            // With no ids there is nothing to report, so the document is not touched and no
            // transaction is opened.
            if (!failingIds.Any())
            {
                return true;
            }

            Init(doc);

            using (TransactionGroup transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start("UtetCheckForCut");
                bool result = PostMessage(failingIds);
                // Rolling back the group also discards the inner transaction even if it committed,
                // so only the boolean result outlives this call.
                transactionGroup.RollBack();
                return result;
            }
        }

        private bool PostMessage(IList<ElementId> failingIds)
        {
            using (Transaction transaction = new Transaction(_doc))
            {
                transaction.Start("UtetCheckForCutTransaction");

                _canNotRebuildOpeningsMessage.Post(_doc, failingIds);
                TransactionStatus status = transaction.Commit();
                // Commit returns RolledBack when failure processing during the commit rejects the
                // transaction; only that outcome yields true, and a normal commit yields false.
                return status.Equals(TransactionStatus.RolledBack);
            }
        }

        private void Init(Document doc)
        {
            _doc = doc;
        }
    }
}
