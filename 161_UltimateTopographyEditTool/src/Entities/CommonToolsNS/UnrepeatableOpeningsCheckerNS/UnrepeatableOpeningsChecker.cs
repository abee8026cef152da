/*
 * Shows the can-not-rebuild-openings message for the failing element ids inside a transaction
 * group, then rolls the group back so the document keeps none of the changes. The returned value
 * tells whether the inner transaction committed. Check stores the document first, because
 * PostMessage reads it from a field. An empty id list returns true at once, without opening any
 * transaction.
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
         // With nothing failing there is nothing to report, so the check passes without touching
         // the document.
         if (!failingIds.Any())
            return true;

         Init(doc);
         using var transactionGroup = new TransactionGroup(doc);
         transactionGroup.Start("Проверка");
         bool result = PostMessage(failingIds);
         // Rolling back the group also undoes the inner transaction even when it committed, yet
         // the result still carries that commit status.
         transactionGroup.RollBack();
         return result;
      }

      private bool PostMessage(IList<ElementId> failingIds)
      {
         using var transaction = new Transaction(_doc);
         transaction.Start("Ошибка показа сообщения");
         _canNotRebuildOpeningsMessage.Post(_doc, failingIds);
         var transactionStatus = transaction.Commit();
         // Only a Committed status counts as success; any other status returned by Commit gives
         // false.
         var result = transactionStatus.Equals(TransactionStatus.Committed);
         return result;
      }

      private void Init(Document doc)
      {
         _doc = doc;
      }
   }
}
