/*
 * Builds curbs as railings along sorted curve loops, all inside one transaction group that is
 * merged into one undo step on success and rolled back otherwise. The public Create sorts the
 * loops and runs one pass. A pass marks the hosts, filters the loops, creates the railings, shows
 * error dialogs, assigns hosts, and, in bound mode, creates openings for floor-hosted railings and
 * writes the storage links. When host assignment asks for a restart, the whole group is rolled
 * back and the pass runs again with the curves sorted afresh. Doc, CurbCreationInfo and
 * UIApplication are set at the start of the public Create and read by every helper, so no helper
 * works before that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Entities.ConformToCurveSetterNS;
using PasteCurb.Entities.CurbCreatorNS.CurbCurvesSorterNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOffsetNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptOpeningNS;
using PasteCurb.Entities.CurbCreatorNS.ErrorDialogues.ErrorDialogCorruptRailingNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS;
using PasteCurb.Entities.CurbCreatorNS.RailingCreatorNS;
using PasteCurb.Entities.FailureProcessorNS;
using PasteCurb.Entities.InterfaceMangerNS;
using PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel;
using PasteCurb.Entities.Storages;
using PasteCurb.Messages;

namespace PasteCurb.Entities.CurbCreatorNS
{
    /// <summary>
    /// Each inner step returns Succeed, Rollback or Restart, and the outer loop in Create acts on
    /// that value for the whole transaction group.
    /// </summary>
    sealed class CurbCreator : ICurbCreator
    {
        private readonly IRailingCreator RailingCreator;
        private readonly IOpeningCreator OpeningCreator;
        private readonly ICurbCurvesSorter CurbCurvesSorter;
        private readonly IErrorDialogCorruptOffset ErrorDialogCorruptOffset;
        private readonly IInterfaceManager InterfaceManager;
        private readonly ICurbFailureProcessor FailureProcessor;
        private readonly IErrorDialogCorruptRailing ErrorDialogCorruptRailing;
        private readonly IErrorDialogCorruptOpening ErrorDialogCorruptOpening;
        private readonly IHostSetter HostSetter;
        private readonly IConformToCurveSetter ConformToCurveSetter;
        private readonly ILocalizationService Localization;

        /// <summary>
        /// Set at the start of each public Create call and shared by all private helpers for that
        /// run.
        /// </summary>
        private Document Doc;
        private CurbCreationInfo CurbCreationInfo;
        private UIApplication UIApplication;
        /// <summary>
        /// Set during a bound pass to true when some created railings did not end up hosted on a
        /// floor; read only after a successful pass to post a notice.
        /// </summary>
        private bool SuggestCurbPlacement = false;

        public CurbCreator(
            IRailingCreator railingCreator,
            IOpeningCreator openingCreator,
            ICurbCurvesSorter curbCurvesSorter,
            IErrorDialogCorruptOffset errorDialogCorruptOffset,
            IInterfaceManager interfaceManager,
            ICurbFailureProcessor failureProcessor,
            IErrorDialogCorruptRailing errorDialogCorruptRailing,
            IErrorDialogCorruptOpening errorDialogCorruptOpening,
            IHostSetter hostSetter,
            IConformToCurveSetter conformToCurveSetter,
            ILocalizationService localization)
        {
            RailingCreator = railingCreator;
            OpeningCreator = openingCreator;
            CurbCurvesSorter = curbCurvesSorter;
            ErrorDialogCorruptOffset = errorDialogCorruptOffset;
            InterfaceManager = interfaceManager;
            FailureProcessor = failureProcessor;
            ErrorDialogCorruptRailing = errorDialogCorruptRailing;
            ErrorDialogCorruptOpening = errorDialogCorruptOpening;
            HostSetter = hostSetter;
            ConformToCurveSetter = conformToCurveSetter;
            Localization = localization;
        }

        public bool Create(UIApplication uiApp, CurbCreationInfo info)
        {
            Doc = info.Doc;
            CurbCreationInfo = info;
            UIApplication = uiApp;

            // Each Restart rolls back everything and sorts again; the inner step may have switched
            // CurrentState.SimplifyType from RentaVex to Line, so the next pass sorts the same
            // input curves differently.
            while (true)
            {
                Dictionary<ElementId, List<CurveLoop>> sortedCurbCurves = SortCurbCurves(info.CurbCurves);

                using (TransactionGroup transGroup = new TransactionGroup(Doc))
                {
                    transGroup.Start(Localization.Translate2(MultiLangKey.transactGrPasteCurbText));
                    // Lets failures raised when the group is finished be handled without forcing a
                    // modal failure dialog.
                    transGroup.IsFailureHandlingForcedModal = false;

                    CurbCreationResult result = Create(sortedCurbCurves);

                    switch (result)
                    {
                        case CurbCreationResult.Succeed:
                            // Saved before Assimilate so that this transaction and the optional
                            // notice become part of the same single undo step as the curbs.
                            SaveViewInitialOptions();
                            if (SuggestCurbPlacement)
                                PostNotForAllBoundCurbsMessage();
                            transGroup.Assimilate();
                            return true;
                        case CurbCreationResult.Rollback:
                            transGroup.RollBack();
                            return false;
                        case CurbCreationResult.Restart:
                            transGroup.RollBack();
                            continue;
                    }
                }
            }
        }

        private Dictionary<ElementId, List<CurveLoop>> SortCurbCurves(IList<CurbCurve> curbCurves)
        {
            return CurbCurvesSorter.Sort(curbCurves, CurrentState.SimplifyType, Doc);
        }

        /// <summary>
        /// Runs one pass and maps every failure to a result: a declined question or an uncommitted
        /// dialog transaction gives Rollback, and a Restart from host setting is passed straight
        /// up.
        /// </summary>
        private CurbCreationResult Create(in Dictionary<ElementId, List<CurveLoop>> sortedCurbCurves)
        {
            InitCurbValues(sortedCurbCurves);

            (bool isSuccess, Dictionary<ElementId, List<CurveLoop>> suitableClosedCurbCurves) =
                CollectSuitableClosedCurbCurves(sortedCurbCurves);

            if (isSuccess == false)
            {
                return CurbCreationResult.Rollback;
            }

            (bool isSucceed, IList<Element> createdCurbs) = CreateCurbs(suitableClosedCurbCurves);

            if (isSucceed == false)
            {
                return CurbCreationResult.Rollback;
            }

            // Ids are taken before host setting so that the elements can be looked up again from
            // the document afterwards; ids that no longer resolve to a floor-hosted railing are
            // dropped at that lookup.
            List<ElementId> createdCurbsIds = createdCurbs
                .Select(c => c.Id)
                .ToList();

            CurbCreationResult createCurbsResult = Create(createdCurbs);

            if (!createCurbsResult.Equals(CurbCreationResult.Succeed))
            {
                return createCurbsResult;
            }

            // In unbound mode nothing more is done after hosts are set: no openings are created
            // and no storage links are written.
            if (!CurbCreationInfo.IsBound)
            {
                return CurbCreationResult.Succeed;
            }

            IList<Element> boundCreatedCurbs = GetCurbsWithKnownIds(createdCurbsIds);

            // For example, 5 created railings of which 3 are now hosted on floors set this to
            // true, and the notice is posted after the group succeeds.
            SuggestCurbPlacement = createdCurbs.Count != boundCreatedCurbs.Count;

            if (!boundCreatedCurbs.Any())
            {
                return CurbCreationResult.Succeed;
            }

            isSuccess = BindSelectedCurbs(boundCreatedCurbs);

            if (isSuccess == false)
            {
                return CurbCreationResult.Rollback;
            }
            
            return CurbCreationResult.Succeed;
        }

        /// <summary>
        /// Opens its own transaction and passes the host element of every dictionary key to
        /// ConformToCurveSetter before any loop filtering or railing creation.
        /// </summary>
        private void InitCurbValues(Dictionary<ElementId, List<CurveLoop>> curbCurves)
        {
            using Transaction transaction = new Transaction(Doc);
            transaction.Start("Include hosts curbs");

            foreach (Element host in curbCurves
                         .Select(kvp => kvp.Key)
                         .Select(Doc.GetElement)
                         .ToList())
            {
                ConformToCurveSetter.SetIfContains(host);
            }

            transaction.Commit();
        }

        /// <summary>
        /// On Restart, RentaVex simplification is replaced by Line before returning; other simplify
        /// types are left as they are for the next pass.
        /// </summary>
        private CurbCreationResult Create(in IList<Element> curbCreated)
        {
            CurbCreationResult result = HostSetter.SetHosts(curbCreated);
            if (result.Equals(CurbCreationResult.Restart))
            {
                if (CurrentState.SimplifyType.Equals(SimplifyType.RentaVex))
                    CurrentState.SimplifyType = SimplifyType.Line;
            }
            return result;
        }

        private void SaveViewInitialOptions()
        {
            ViewInitialOptions optionsMainFilter = MainViewModelManager.GetOptions();

            using Transaction transaction = new Transaction(Doc);
            transaction.Start("Saving curbs creation options");
            StorageViewSettings.Set(Doc, optionsMainFilter);
            transaction.Commit();
        }

        private void PostNotForAllBoundCurbsMessage()
        {
            using Transaction transaction = new Transaction(Doc);
            transaction.Start("Not all curbs bound message");

            FailureHandlingOptions failureOptions = transaction.GetFailureHandlingOptions();
            failureOptions.SetForcedModalHandling(false);
            transaction.SetFailureHandlingOptions(failureOptions);

            MessageNotForAllBoundCurbs.Post(Doc);

            transaction.Commit();
        }

        /// <summary>
        /// Turns each loop into a curve list and creates one direct shape per loop; the ids are
        /// returned in loop order so a dialog can highlight the geometry.
        /// </summary>
        private IList<ElementId> CreateDirShapes(in List<CurveLoop> curveLoops)
        {
            return curveLoops
                .Select(cl => cl.ToList())
                .Select(curves => InterfaceMangerNS.InterfaceManager.CreateDirShape(curves))
                .ToList();
        }

        /// <summary>
        /// Pairs every loop with a test offset. Loops on Floor hosts are offset by the profile
        /// width with its sign flipped, along the loop plane normal, and an offset that Revit
        /// rejects is stored as null. Loops on other hosts are paired with themselves, so they are
        /// never flagged.
        /// </summary>
        private Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> ChangeCurveLoopsForOppositeCurbDirection(in Dictionary<ElementId, List<CurveLoop>> sortedCurbCurves)
        {
            // Only Revit's ApplicationException is treated as a failed offset; other exceptions
            // propagate.
            Func<CurveLoop, (CurveLoop newCurveLoop, CurveLoop originalCurveLoop)> loopToPair = cl =>
            {
                try
                {
                    CurveLoop offsetCurveLoop = CurveLoop.CreateViaOffset(
                        cl, -CurbCreationInfo.ProfileInfo.Width, cl.GetPlane().Normal);
                    return (offsetCurveLoop, cl);
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException)
                {
                    return (null, cl);
                }
            };

            Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> hostedCurveLoops = sortedCurbCurves
                .Where(kvp => Doc.GetElement(kvp.Key) is Floor)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value
                    .Select(loopToPair)
                    .ToList());

            Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> pairedCurveLoops = sortedCurbCurves
                .Where(kvp => !(Doc.GetElement(kvp.Key) is Floor))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value
                    .Select(cl => (newCurveLoop: cl, originalCurveLoop: cl))
                    .ToList());

            // The two dictionaries split the keys with the same Floor test, so the keys never
            // overlap and Add cannot hit a duplicate key.
            hostedCurveLoops.ToList().ForEach(kvp => pairedCurveLoops.Add(kvp.Key, kvp.Value));

            return pairedCurveLoops;
        }

        /// <summary>
        /// Without binding, all sorted loops are kept unchanged. With binding, any loop whose
        /// opposite offset failed causes a question to the user. Only loops whose offset succeeded
        /// are kept, and hosts left with no loops are dropped. The loops returned are always the
        /// original loops, never the offset ones.
        /// </summary>
        private (bool, Dictionary<ElementId, List<CurveLoop>>) CollectSuitableClosedCurbCurves(
            Dictionary<ElementId, List<CurveLoop>> sortedCurbCurves)
        {
            if (CurbCreationInfo.IsBound == false)
            {
                return (true, sortedCurbCurves);
            }

            Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> curveLoopsWithOppositeDirection =
                ChangeCurveLoopsForOppositeCurbDirection(sortedCurbCurves);

            List<CurveLoop> loopsWithProblematicCurvesBetweenOppositeAndOriginalDirections = curveLoopsWithOppositeDirection
                .SelectMany(kvp => kvp.Value)
                .Where(p => p.newCurveLoop == null)
                .Select(p => p.originalCurveLoop)
                .ToList();

            if (loopsWithProblematicCurvesBetweenOppositeAndOriginalDirections.Any())
            {
                bool questionAnsweredYes = AskToAnswerQuestionAboutOppositeDirection(
                    loopsWithProblematicCurvesBetweenOppositeAndOriginalDirections
                );

                // The filtered dictionary is built even when the user declines, but the caller
                // then returns Rollback and ignores it.
                return (questionAnsweredYes, SelectCurveLoopsWithValidOpposite(curveLoopsWithOppositeDirection));
            }

            return (true, SelectOriginalCurveLoops(curveLoopsWithOppositeDirection));
        }

        private Dictionary<ElementId, List<CurveLoop>> SelectOriginalCurveLoops(
            Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> curveLoopsWithOppositeDirection)
        {
            return curveLoopsWithOppositeDirection
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => kvp.Value.Select(p => p.originalCurveLoop).ToList()
                );
        }

        private Dictionary<ElementId, List<CurveLoop>> SelectCurveLoopsWithValidOpposite(
            Dictionary<ElementId, List<(CurveLoop newCurveLoop, CurveLoop originalCurveLoop)>> curveLoopsWithOppositeDirection)
        {
            return curveLoopsWithOppositeDirection
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => kvp.Value
                        .Where(p => p.newCurveLoop != null)
                        .Select(p => p.originalCurveLoop)
                        .ToList()
                )
                .Where(kvp => kvp.Value.Any())
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Creates all railings in one transaction with the failure processor attached, then shows
        /// dialogs for loops that produced no railing and for processor failures. Null and
        /// no-longer-valid elements are removed from the returned list.
        /// </summary>
        private (bool, IList<Element>) CreateCurbs(Dictionary<ElementId, List<CurveLoop>> suitableCurveLoopsToCreate)
        {
            IList<Element> curbs;
            IList<List<Curve>> problemRailingsPaths;

            using (Transaction transaction = new Transaction(Doc))
            {
                transaction.Start("Curbs Creation");
                FailureProcessor.Set(transaction);

                curbs = CreateCurbsAccordingToSelectedCurveLoopsByUser(suitableCurveLoopsToCreate);

                transaction.Commit();
            }

            problemRailingsPaths = TransformIdsIntoCurves(curbs, suitableCurveLoopsToCreate);
            bool result = CatchCurvesWithFailureHandling(problemRailingsPaths);

            return (result, curbs.Where(e => e != null && e.IsValidObject).ToList());
        }

        /// <summary>
        /// Relies on curbs holding exactly one entry per loop, in the same order as flattening the
        /// same dictionary. For example, loops [A, B, C] and curbs [r1, null, r3] give index 1, and
        /// B's curves are returned.
        /// </summary>
        private IList<List<Curve>> TransformIdsIntoCurves(IList<Element> curbs, in Dictionary<ElementId, List<CurveLoop>> suitableCurveLoopsToCreate)
        {
            int[] indexOfRailingWithUnCompliedType = curbs
                .Select((type, index) => (type, index))
                .Where(p => p.type == null)
                .Select(t => t.index)
                .ToArray();

            List<CurveLoop> emptySortedCurveLoops = suitableCurveLoopsToCreate.SelectMany(kvp => kvp.Value).ToList();
            List<CurveLoop> selectedProblemEmptySortedCurveLoops = indexOfRailingWithUnCompliedType
                .Select(index => emptySortedCurveLoops[index])
                .ToList();

            return selectedProblemEmptySortedCurveLoops.Select(cl => cl.ToList()).ToList();
        }

        /// <summary>
        /// The dialogs run inside a transaction that sits in a group rolled back afterwards, so any
        /// direct shapes made for highlighting are undone. The return value is true only when that
        /// inner transaction reports Committed.
        /// </summary>
        private bool CatchCurvesWithFailureHandling(in IList<List<Curve>> problemRailingsPaths)
        {
            CurbFailureResult failureAction = FailureProcessor.GetResult();

            using TransactionGroup transGroup = new TransactionGroup(Doc);
            transGroup.Start(Localization.Translate2(MultiLangKey.transactGrShowMessageText));

            InterfaceManager.SetViewsVisibility(UIApplication);

            bool isCommited;
            using (Transaction transaction = new Transaction(Doc))
            {
                transaction.Start("Show warning messages");
                // Union merges the processor's failing paths with the loops that produced no
                // railing, removing duplicates by the default equality of the path lists.
                if (failureAction.IsRailingFailingErrorMessageNeeded || problemRailingsPaths.Any())
                {
                    ShowProblemRailingsErrorMessage(
                        failureAction.FailingRailingPaths.Union(problemRailingsPaths).ToList()
                    );
                }

                if (failureAction.IsOpeningFailingErrorMessageNeeded)
                {
                    ShowProblemOpeningsErrorMessage(failureAction.RailingsWithFailingOpeningIds);
                }

                TransactionStatus transStatus = transaction.Commit();
                isCommited = transStatus.Equals(TransactionStatus.Committed);
            }
            transGroup.RollBack();

            return isCommited;
        }

        private void ShowProblemOpeningsErrorMessage(IList<ElementId> problemRailingsInsertedOpeningsIds)
        {
            ErrorDialogCorruptOpening.Show(Doc, problemRailingsInsertedOpeningsIds);
        }

        /// <summary>
        /// Each failing path becomes a CurveLoop and then a direct shape, so the dialog receives
        /// element ids rather than raw curves.
        /// </summary>
        private void ShowProblemRailingsErrorMessage(IList<IList<Curve>> problemRailingsCurvesIds)
        {
            IList<ElementId> dirShapesIds = CreateDirShapes(
                problemRailingsCurvesIds.Select(Autodesk.Revit.DB.CurveLoop.Create).ToList()
            );

            ErrorDialogCorruptRailing.Show(Doc, dirShapesIds);
        }

        /// <summary>
        /// Calls RailingCreator once per loop, host by host in dictionary order; the result may
        /// contain nulls for loops where creation failed.
        /// </summary>
        private IList<Element> CreateCurbsAccordingToSelectedCurveLoopsByUser(
            Dictionary<ElementId, List<CurveLoop>> suitableCurbCurvesToCreate)
        {
            return suitableCurbCurvesToCreate
                .SelectMany(kvp => CreateCurbWithOrigin(kvp))
                .ToList();
        }

        /// <summary>
        /// Each loop gets creation options that carry the shared creation info, the host id taken
        /// from the key, and the loop itself.
        /// </summary>
        private IEnumerable<Element> CreateCurbWithOrigin(KeyValuePair<ElementId, List<CurveLoop>> curveLoopsWithOrigin)
        {
            return curveLoopsWithOrigin.Value
                .Select(cl => RailingCreator.Create(new RailingCreationOptions(CurbCreationInfo, curveLoopsWithOrigin.Key, cl)));
        }

        /// <summary>
        /// Only valid railings that have a host are bound. Afterwards the dialog step runs with an
        /// empty path list, so only failures reported by the failure processor during binding are
        /// shown.
        /// </summary>
        private bool BindSelectedCurbs(in IList<Element> curbs)
        {
            IList<Element> hostedCurbs = GetValidHostedCurbs(curbs);

            using (Transaction transaction = new Transaction(Doc))
            {
                transaction.Start("Curbs Binding");
                FailureProcessor.Set(transaction);

                BindCurbs(hostedCurbs);

                transaction.Commit();
            }

            return CatchCurvesWithFailureHandling(new List<List<Curve>>());
        }

        /// <summary>
        /// The Cast to Railing would throw on other element types; the input comes from
        /// GetCurbsWithKnownIds, which keeps only railings hosted on floors.
        /// </summary>
        private IList<Element> GetValidHostedCurbs(IList<Element> curbs)
        {
            return curbs
                .Cast<Railing>()
                .Where(r => r.IsValidObject)
                .Where(r => r.HasHost)
                .Cast<Element>()
                .ToList();
        }

        /// <summary>
        /// The railing type is read once from the creation info and reused for every railing.
        /// </summary>
        private void BindCurbs(IList<Element> curbs)
        {
            RailingType type = Doc.GetElement(CurbCreationInfo.TypeId) as RailingType;

            foreach (Element creatingInstance in curbs)
            {
                // Creates openings along the railing using the profile width and returns the new
                // elements; these are then linked back to the railing in storage.
                IList<Element> currentBoundCurbs =
                    OpeningCreator.Create(creatingInstance as Railing, CurbCreationInfo.ProfileInfo.Width);

                RailingToOpeningIdentityStorageV2.LinkElements(creatingInstance, currentBoundCurbs);

                // Each opening stores the type id of its railing, the same value stored on the
                // railing itself a few lines below.
                currentBoundCurbs.ToList().ForEach(c => StorageRailingTypeIdToCurb.Set(c, creatingInstance.GetTypeId()));

                RailingProfileStorage.Set(
                    Doc.GetElement(RailingTypeManager.GetProfileId(type)),
                    CurbCreationInfo.ProfileInfo
                );

                RailingTypeStorageV2.Set(type, RailingTypeManager.GetProfileId(type));
                StorageCurbSketchLinesV2.Mark(creatingInstance);
                StorageRailingTypeIdToCurb.Set(creatingInstance, creatingInstance.GetTypeId());
                RailingProfileStorage.Set(creatingInstance, CurbCreationInfo.ProfileInfo);
                StorageMarkCurbV2.Set(creatingInstance);
            }
        }

        /// <summary>
        /// Creates direct shapes for the loops whose offset failed and shows the offset dialog over
        /// them. The group rollback removes the shapes. The answer counts as yes only when the
        /// inner transaction ends up Committed.
        /// </summary>
        private bool AskToAnswerQuestionAboutOppositeDirection(in List<CurveLoop> curveLoops)
        {
            using TransactionGroup transGroup = new TransactionGroup(Doc);
            transGroup.Start(Localization.Translate2(MultiLangKey.transactGrShowMessageGroupText));

            InterfaceManager.SetViewsVisibility(UIApplication);

            bool dialogResult;
            using (Transaction transaction = new Transaction(Doc))
            {
                transaction.Start("Curb opposite direction question");

                IList<ElementId> dirShapes = CreateDirShapes(curveLoops);

                ErrorDialogCorruptOffset.Show(Doc, dirShapes);

                transaction.Commit();

                // Status is read after Commit, so the answer depends on what the dialog left for
                // that transaction.
                dialogResult = transaction.GetStatus().Equals(TransactionStatus.Committed);
            }
            transGroup.RollBack();

            return dialogResult;
        }

        /// <summary>
        /// Ids that no longer resolve give null elements, which IsCurbHostedFloorValid rejects, so
        /// the result holds only railings now hosted on floors.
        /// </summary>
        private IList<Element> GetCurbsWithKnownIds(in List<ElementId> createdCurbsIds)
        {
            return createdCurbsIds
                .Select(Doc.GetElement)
                .Where(IsCurbHostedFloorValid)
                .ToList();
        }

        /// <summary>
        /// A null or non-railing element gives a null host id and is rejected; otherwise the host
        /// id must resolve to a Floor.
        /// </summary>
        private bool IsCurbHostedFloorValid(Element curb)
        {
            ElementId hostId = (curb as Railing)?.HostId;

            if (hostId is null)
                return false;

            return Doc.GetElement(hostId) is Floor;
        }
    }
}
