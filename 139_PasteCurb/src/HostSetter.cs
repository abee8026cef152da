/*
 * Runs the rehosting in one transaction group, with one transaction per railing and a failure
 * preprocessor attached to each. It then asks that preprocessor which railings failed. With no
 * failures, the stored ids are cleared and Succeed is returned. With failures,
 * CurrentState.SimplifyType picks between a tessellation message and a set-host failure message,
 * and the result is Restart, Failed or Rollback depending on whether those message transactions
 * roll back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;
using PasteCurb.Entities.SetHostFailurePreprocessorNS;
using PasteCurb.Messages;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Rehosts railings onto the hosts whose ids RailingCreator stored in each railing's comments, then
/// clears that parameter.
/// </summary>
internal sealed class HostSetter : IHostSetter
{
    private readonly ISetHostFailurePreprocessor _failureProcessor;
    private readonly ITessellateToLineMessage _tessellateToLineProcessor;
    private readonly ILocalizationService _multiLanguageManager;
    private Document _document;

    public HostSetter(ISetHostFailurePreprocessor failureProcessor, ITessellateToLineMessage tessellateToLineProcessor, ILocalizationService multiLanguageManager)
    {
        _failureProcessor = failureProcessor;
        _tessellateToLineProcessor = tessellateToLineProcessor;
        _multiLanguageManager = multiLanguageManager;
    }

    public CurbCreationResult SetHosts(IList<Element> railings)
    {
        // An empty list returns Rollback before the document is touched. The document is taken
        // from the first railing, so all railings must share it.
        if (!railings.Any())
        {
            return CurbCreationResult.Rollback;
        }

        _document = railings.First().Document;
        // Ids are captured up front so SetParameterToEmpty can fetch the elements again after the
        // group runs.
        var railingIds = railings.Select(railing => railing.Id).ToList();
        using (var tg = new TransactionGroup(_document, _multiLanguageManager.Translate2(MultiLangKey.transactGrSetHostText)))
        {
            tg.Start();

            UpdateRailings(railings);

            // Assimilate merges the per-railing transactions into one undo entry.
            tg.Assimilate();
        }

        // Queried only after every railing has been attempted.
        var resultWithFailure = _failureProcessor.GetFailingIds();
        if (!resultWithFailure.Any())
        {
            return Try3DMode(railingIds);
        }

        var forOutput = FailProcess(resultWithFailure);
        // Any result other than Succeed goes straight to the caller, leaving the comment ids in
        // place.
        if (!forOutput.Equals(CurbCreationResult.Succeed))
        {
            return forOutput;
        }

        return Try3DMode(railingIds);
    }

    private CurbCreationResult Try3DMode(IList<ElementId> railingIds)
    {
        SetParameterToEmpty(railingIds);
        return CurbCreationResult.Succeed;
    }

    private void SetParameterToEmpty(IList<ElementId> ids)
    {
        var elements = ids.Select(_document.GetElement).ToList();

        using (var tx = new Transaction(_document))
        {
            tx.Start("Setting empty railing profile");

            foreach (var element in elements)
            {
                // Elements that are no longer valid are skipped rather than written.
                if (!element.IsValidObject)
                {
                    continue;
                }

                element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).Set(string.Empty);
            }

            tx.Commit();
        }
    }

    /// <summary>
    /// With the RentaVex simplify mode the failing curves are first tessellated to lines; otherwise
    /// failure is only reported.
    /// </summary>
    private CurbCreationResult FailProcess(IList<ElementId> failingIds)
    {
        if (TryRebuildGeometry())
        {
            return FailProcessForGeometry(failingIds);
        }

        return UsualFailProcess(failingIds);
    }

    private CurbCreationResult FailProcessForGeometry(IList<ElementId> failingIds)
    {
        // A committed tessellation pass asks for a Restart. Only if that transaction rolls back
        // does the plain failure message follow.
        if (Iteration(failingIds).Equals(CurbCreationResult.Restart))
        {
            return CurbCreationResult.Restart;
        }

        return UsualFailProcess(failingIds);
    }

    private CurbCreationResult Iteration(IList<ElementId> failingIds)
    {
        using (var tx = new Transaction(_document))
        {
            tx.Start("Tessellate4pts");
            _tessellateToLineProcessor.Post(_document, failingIds);
            tx.Commit();

            // The status is read after Commit, which can end as RolledBack. RolledBack gives
            // Failed, and any other status gives Restart.
            return tx.GetStatus().Equals(TransactionStatus.RolledBack)
                ? CurbCreationResult.Failed
                : CurbCreationResult.Restart;
        }
    }

    private CurbCreationResult UsualFailProcess(IList<ElementId> failingIds)
    {
        using (var tx = new Transaction(_document))
        {
            tx.Start("Tessellate4pts");
            MessageFailSetHost.Post(_document, failingIds);
            tx.Commit();

            // Same pattern, but a rollback here maps to Rollback instead of Failed.
            return tx.GetStatus().Equals(TransactionStatus.RolledBack)
                ? CurbCreationResult.Rollback
                : CurbCreationResult.Restart;
        }
    }

    private bool TryRebuildGeometry()
    {
        return CurrentState.SimplifyType.Equals(SimplifyType.RentaVex);
    }

    private void UpdateRailings(IList<Element> railings)
    {
        foreach (var element in railings)
        {
            UpdateRailing(element);
        }
    }

    private void UpdateRailing(Element railing)
    {
        using (var tx = new Transaction(_document))
        {
            // Attached to the transaction before it starts. Each railing gets its own transaction,
            // so one failing rehost does not roll back the others.
            _failureProcessor.Set(tx);
            tx.Start("Change railing host to curb");
            // The comments parameter must hold a whole number. int.Parse throws on a null, empty
            // or non-numeric value while the transaction is open.
            var curbId = new ElementId(int.Parse(railing.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString()));
            ((Railing)railing).HostId = curbId;
            tx.Commit();
        }
    }
}
