/*
 * Wraps a full Revit transaction that is configured and started in its constructor, so callers
 * only commit, roll back and dispose.
 */
using Autodesk.Revit.DB;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Transactions
{
    public class RevitTransaction : ITransaction
    {
        private readonly Transaction transaction;

        public RevitTransaction(Document document, string name, bool swallowAllWarnings)
        {
            transaction = new Transaction(document, name);
            var options = transaction.GetFailureHandlingOptions();
            if (swallowAllWarnings)
            {
                // When requested, warnings raised during this transaction are deleted before Revit
                // would report them.
                options.SetFailuresPreprocessor(new WarningSwallower());
            }
            options.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(options);
            transaction.Start();
        }
        

        public void Commit()
        {
            transaction.Commit();
        }

        public void RollBack()
        {
            transaction.RollBack();
        }


        public void Dispose()
        {
            transaction.Dispose();
        }



        private sealed class WarningSwallower : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Only warnings are deleted; errors stay and continue through Revit's normal
                // failure processing.
                failuresAccessor.DeleteAllWarnings();

                return FailureProcessingResult.Continue;
            }
        }
    }
}
