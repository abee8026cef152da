/*
 * Creates curbs from the curves in a CurbCreationInfo inside one Revit transaction group, and
 * retries when creation asks for a restart. Create stores the document, the creation info and the
 * UIApplication in fields, groups the curve loops by element, and hands them to CreateCurbs. A
 * Succeed result is finalized, optionally given conform-to-curve, and assimilated into a single
 * undo step. A Rollback result discards everything. The railing, opening, host and sorter
 * collaborators and the error dialogs are injected once and kept for these steps.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.CurbCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.FailureProcessorNS;
using PasteCurb.Entities.InterfaceMangerNS;

internal sealed partial class CurbCreator : ICurbCreator
{
    private readonly IRailingCreator railingCreator;
    private readonly IOpeningCreator openingCreator;
    private readonly ICurbCurvesSorter curvesSorter;
    private readonly IErrorDialogCorruptOffset errorCorruptOffset;
    private readonly IInterfaceManager interfaceManager;
    private readonly ICurbFailureProcessor failureProcessor;
    private readonly IErrorDialogCorruptRailing errorCorruptRailing;
    private readonly IErrorDialogCorruptOpening errorCorruptOpening;
    private readonly IHostSetter hostSetter;
    private readonly IConformToCurveSetter conformToCurveSetter;
    private readonly IMultiLangService multiLangManager;
    /// <summary>
    /// doc, creationInfo and uiapp are overwritten at the start of each Create call, so they
    /// describe only the latest request.
    /// </summary>
    private Document doc;
    private CurbCreationInfo creationInfo;
    private UIApplication uiapp;
    /// <summary>
    /// Read after FinalizeCreation to decide whether ApplyConformToCurve runs before the group is
    /// assimilated.
    /// </summary>
    private bool conformRequired;

    public CurbCreator(IRailingCreator railingCreator,
        IOpeningCreator openingCreator,
        ICurbCurvesSorter curvesSorter,
        IErrorDialogCorruptOffset errorCorruptOffset,
        IInterfaceManager interfaceManager,
        ICurbFailureProcessor failureProcessor,
        IErrorDialogCorruptRailing errorCorruptRailing,
        IErrorDialogCorruptOpening errorCorruptOpening,
        IHostSetter hostSetter,
        IConformToCurveSetter conformToCurveSetter,
        IMultiLangService multiLangManager)
    {
        this.railingCreator = railingCreator;
        this.openingCreator = openingCreator;
        this.curvesSorter = curvesSorter;
        this.errorCorruptOffset = errorCorruptOffset;
        this.interfaceManager = interfaceManager;
        this.failureProcessor = failureProcessor;
        this.errorCorruptRailing = errorCorruptRailing;
        this.errorCorruptOpening = errorCorruptOpening;
        this.hostSetter = hostSetter;
        this.conformToCurveSetter = conformToCurveSetter;
        this.multiLangManager = multiLangManager;
    }

    public bool Create(UIApplication uiapp, CurbCreationInfo creationInfo)
    {
        doc = creationInfo.Doc;
        this.creationInfo = creationInfo;
        this.uiapp = uiapp;

        // Each pass rebuilds loopsByElement from creationInfo.CurbCurves and opens a fresh group,
        // so a Restart starts again from the original curves. The loop ends only by returning
        // after Succeed or Rollback.
        while (true)
        {
            Dictionary<ElementId, List<CurveLoop>> loopsByElement = GetLoopsByElement(creationInfo.CurbCurves);
            var transaction = new TransactionGroup(doc);
            try
            {
                transaction.Start(multiLangManager.LoadByKey(MultiLangKey.transactGrPasteCurbText));
                // With forced modal failure handling turned off, failures raised by transactions
                // in this group are not forced into a modal dialog.
                transaction.IsFailureHandlingForcedModal = false;
                CurbCreationResult result = CreateCurbs(loopsByElement);
                if (result == CurbCreationResult.Succeed)
                {
                    FinalizeCreation();
                    if (conformRequired)
                        ApplyConformToCurve();
                    // Assimilate merges the group's transactions into one undo entry. It comes
                    // after conform-to-curve, so that step is part of the same entry.
                    transaction.Assimilate();
                    return true;
                }

                if (result == CurbCreationResult.Rollback)
                {
                    transaction.RollBack();
                    return false;
                }

                // On Restart the group is rolled back, disposed in the finally block, and the loop
                // runs again. Any other unmatched result is only disposed before the next pass.
                if (result == CurbCreationResult.Restart)
                    transaction.RollBack();
            }
            finally
            {
                transaction.Dispose();
            }
        }
    }
}
