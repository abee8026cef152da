/*
 * Registers a Revit failure of error severity whose one resolution deletes elements, and later
 * posts that failure on a list of elements inside its own transaction. DefineFailure has to run
 * first with the same FailureGuid, because PostDeleteFailure refers to the definition only by that
 * id.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal class DeleteFailureReporter
{
    protected Guid FailureGuid;
    protected string FailureDescription;
    protected string ResolutionText;
    protected readonly IMultiLangTranslator Log;

    public void DefineFailure()
    {
        FailureDefinitionId failureDefinitionId = new FailureDefinitionId(FailureGuid);
        FailureDefinition failureDefinition = FailureDefinition.CreateFailureDefinition(failureDefinitionId, FailureSeverity.Error, FailureDescription);
        failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, ResolutionText, typeof(DeleteElements));
    }

    public virtual bool PostDeleteFailure(Document a, IList<ElementId> b)
    {
        using (Transaction transaction = new Transaction(a))
        {
            transaction.Start(rc.cwc(1629208865));
            FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(FailureGuid));
            // The resolution deletes the same ids that SetFailingElements marks as failing.
            failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(a, b));
            failureMessage.SetFailingElements(b);
            a.PostFailure(failureMessage);
            TransactionStatus status = transaction.Commit();
            // Returns false when failure handling at commit ends in anything other than Committed,
            // for example a rollback.
            return status.Equals(TransactionStatus.Committed);
        }
    }
}
