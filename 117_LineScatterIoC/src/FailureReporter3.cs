/*
 * Posts failure messages to a document. A transaction of its own is opened only when the document
 * is not already modifiable, and it is committed afterwards.
 */
using System;
using Autodesk.Revit.DB;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal static class FailureReporter3
{
    public static void PostFailureMessage(Document doc,
        string? UIDString)
    {
        var transaction = new Transaction(
            doc
        );
        if (!doc.IsModifiable)
        {
            transaction.Start(

                "Clearing Excess Point Warning Post"
            );
        }

        try
        {
            // A null or malformed id makes the Guid constructor throw; the empty catch absorbs it,
            // so nothing is posted, while a transaction started here still commits.
            doc.PostFailure(new FailureMessage(new FailureDefinitionId(new Guid(UIDString))));
        }
        catch
        {
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    public static bool RunAndCheckTransaction(Document doc)
    {
        var transaction = new Transaction(
            doc
        );
        if (!doc.IsModifiable)
        {
            transaction.Start(

                "Clearing Excess Point Warning Post"
            );
        }

        new FailureReporter().PostDeleteFailure(
            doc
        );

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }

        // True only when this method started and committed the transaction; if the caller already
        // had the document modifiable, none is started and the result is false.
        return transaction.GetStatus()
                          .Equals(
                              TransactionStatus.Committed
                          );
    }
}
