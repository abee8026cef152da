/*
 * Wraps a Revit sub-transaction, started as soon as it is built, for use inside an already open
 * transaction.
 */
using Autodesk.Revit.DB;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Transactions
{
    public class RevitSubTransaction : ITransaction
    {
        private readonly Document document;
        private readonly SubTransaction transaction;


        public RevitSubTransaction(Document document)
        {
            this.document = document;
            transaction = new  SubTransaction(document);
            transaction.Start();
        }



        public void Dispose()
        {
            transaction.Dispose();
        }

        public void Commit()
        {
            transaction.Commit();
            // Regenerates after commit so geometry changed inside the sub-transaction is current
            // for whatever reads it next.
            document.Regenerate();
        }

        public void RollBack()
        {
            transaction.RollBack();
        }
    }
}
