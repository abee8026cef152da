/*
 * Connects the injected services to the add-in's entry points. Start registers seven dynamic
 * updaters, fixes the order in which they run, and then initializes the ribbon. SetElevations and
 * CheckElevations each run an interactive loop: every pass asks the user to pick curves or a
 * point, or to draw a crossing line, and wraps the resulting edits in a transaction group. A pass
 * that returns no usable pick ends the loop. Elevations are applied to whole chains of connected
 * curves, each chain only once per pass. The two cross-line commands are handed straight to their
 * launchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.ElementChain;
using ML.Entities.Elevations;
using ML.Entities.IsogypsumNotes;
using ML.Entities.Ribbon;
using ML.Entities.Updaters;
using ML.Localization;
using ML.NewPickObjectAndOptionsBar.Main;
using ML.Services.Implementation;
using ML.Utils.Extensions;
using WELBEBEX;

namespace ML.Services.Implementation
{
    /// <inheritdoc />
    public class RevitApplicationFacade : IApplicationFacade
    {
        /// <summary>
        /// Every collaborator is supplied through the constructor and kept read-only. Several of
        /// them are passed on to the updaters built in Start, so those updaters share these
        /// instances with the interactive commands.
        /// </summary>
        private readonly IDocumentSelectorPrototype _selectorPrototype;
        private readonly IChainElementsCollector _chainElementsCollector;
        private readonly ITransactionFactory _transactionFactory;
        private readonly IModelLinesRibbon _modelLinesRibbon;
        private readonly IIsogypsumElevationNotesGenerator _isogypsumElevationNotesGenerator;
        private readonly IUpdaterRegistrator _updaterRegistrator;
        private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
        private readonly IIsogypsumsCrossLineLauncher _isogypsumsCrossLineLauncher;
        private readonly IIsogypsumsCrossLineSetElevationLauncher _isogypsumsCrossLineSetElevationLauncher;
        private readonly IIsogypsumElevationControl _isogypsumElevationControl;
        private readonly IIsogypsumsCrosslineTextNotesBuilder _crosslineTextNotesBuilder;
        private readonly ICrossLineIntersectionCollector _crossLineIntersectionCollector;
        private readonly IIsogypsumToolsOptionsStorage _optionsStorage;
        private readonly IModelQueryFactory _modelQueryFactory;
        
        /// <inheritdoc />
        public RevitApplicationFacade(IDocumentSelectorPrototype selectorPrototype,
            IChainElementsCollector chainElementsCollector,
            ITransactionFactory transactionFactory,
            IModelLinesRibbon modelLinesRibbon,
            IIsogypsumElevationNotesGenerator isogypsumElevationNotesGenerator,
            IUpdaterRegistrator updaterRegistrator,
            IIsogypsumElevationTextNoteStorage elevationTextNoteStorage, 
            IIsogypsumsCrossLineLauncher isogypsumsCrossLineLauncher,
            IIsogypsumsCrossLineSetElevationLauncher isogypsumsCrossLineSetElevationLauncher, 
            IIsogypsumElevationControl isogypsumElevationControl,
            IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder, 
            ICrossLineIntersectionCollector crossLineIntersectionCollector,
            IIsogypsumToolsOptionsStorage optionsStorage, 
            IModelQueryFactory modelQueryFactory)
        {
            _selectorPrototype = selectorPrototype;
            _chainElementsCollector = chainElementsCollector;
            _transactionFactory = transactionFactory;
            _modelLinesRibbon = modelLinesRibbon;
            _isogypsumElevationNotesGenerator = isogypsumElevationNotesGenerator;
            _updaterRegistrator = updaterRegistrator;
            _elevationTextNoteStorage = elevationTextNoteStorage;
            _isogypsumsCrossLineLauncher = isogypsumsCrossLineLauncher;
            _isogypsumsCrossLineSetElevationLauncher = isogypsumsCrossLineSetElevationLauncher;
            _isogypsumElevationControl = isogypsumElevationControl;
            _crosslineTextNotesBuilder = crosslineTextNotesBuilder;
            _crossLineIntersectionCollector = crossLineIntersectionCollector;
            _optionsStorage = optionsStorage;
            _modelQueryFactory = modelQueryFactory;
        }

        /// <inheritdoc />
        public void Start(UIControlledApplication application)
        {
            //порядок запуска обновлений важен
            var tagUpdater = new IsogypsumsByFloorCreationUpdater(application.ActiveAddInId,
                _elevationTextNoteStorage, _modelQueryFactory, _crosslineTextNotesBuilder,  
                _crossLineIntersectionCollector);
            // Each updater is created with the add-in id of the running application and registered
            // through the registrator before any execution order is set. The
            // UpdaterRegistry.SetExecutionOrder calls further down need the ids of updaters that
            // are already registered.
            _updaterRegistrator.RegisterUpdater(application, tagUpdater);

            // Rewrites the texts of elevation text notes. It gets the chain collector, so it can
            // work on a whole chain of connected curves rather than a single element.
            var textNotesUpdater = new TextNoteTextsUpdater(application.ActiveAddInId,
                _elevationTextNoteStorage, _chainElementsCollector, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, textNotesUpdater);
            // Reacts to changes in model curves using the shared text note storage. It sits
            // between the text updater and the leader updaters in the execution chain.
            var modelCurvesUpdater = new ModelCurvesUpdater(application.ActiveAddInId,
                _elevationTextNoteStorage, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, modelCurvesUpdater);
            
            // Handles elevation text notes whose links are broken. In the execution order it runs
            // after the model curves updater and before the deletion cleanup updater.
            var brokenElevationTextNotesUpdater = new BrokenElevationTextNotesUpdater(application.ActiveAddInId,
                _elevationTextNoteStorage, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, brokenElevationTextNotesUpdater);
            
            //используется чтобы удалить присоединенные ModelLines, если очень быстро изначально удалить TextNote
            var updater = new ElementModificationUpdater(application.ActiveAddInId, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, updater);
            
            //обновляет выноску отметки, если ее сместили
            var envModelLinesUpdater = new EnvModelLinesTxtElevationBaseUpdater(application.ActiveAddInId, 
                _elevationTextNoteStorage, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, envModelLinesUpdater);
            
            //обновляет выноску отметки, если ее сместили
            var pbpEnvModelLinesUpdater = new EnvModelLinesTxtPBPorSurveyPointElevationUpdater(application.ActiveAddInId,
                _elevationTextNoteStorage, _modelQueryFactory);
            _updaterRegistrator.RegisterUpdater(application, pbpEnvModelLinesUpdater);
            
            // These four calls form one chain, where each first argument runs before its second:
            // tag, then text notes, then model curves, then base leader, then survey point leader.
            // Each link depends on the one before it, so the links only keep their meaning while
            // the chain stays intact.
            UpdaterRegistry.SetExecutionOrder(tagUpdater.GetUpdaterId(), textNotesUpdater.GetUpdaterId());
            UpdaterRegistry.SetExecutionOrder(textNotesUpdater.GetUpdaterId(), modelCurvesUpdater.GetUpdaterId());
            UpdaterRegistry.SetExecutionOrder(modelCurvesUpdater.GetUpdaterId(), envModelLinesUpdater.GetUpdaterId());
            UpdaterRegistry.SetExecutionOrder(envModelLinesUpdater.GetUpdaterId(), pbpEnvModelLinesUpdater.GetUpdaterId());
            
            // A branch off the model curves updater that puts the broken-notes updater after it.
            // The two leader updaters and the broken-notes updater are not ordered against each
            // other.
            UpdaterRegistry.SetExecutionOrder(modelCurvesUpdater.GetUpdaterId(), 
                brokenElevationTextNotesUpdater.GetUpdaterId());
            // The cleanup updater runs after both the broken-notes updater and the tag updater. As
            // a result, it sees their changes before it deletes any attached lines.
            UpdaterRegistry.SetExecutionOrder(brokenElevationTextNotesUpdater.GetUpdaterId(), updater.GetUpdaterId());
            UpdaterRegistry.SetExecutionOrder(tagUpdater.GetUpdaterId(), updater.GetUpdaterId());
            // The ribbon is built only after all updaters have been registered and ordered.
            _modelLinesRibbon.Initialize(application);
        }

        /// <inheritdoc />
        public void SetElevations(UIDocument uidoc)
        {
            // Runs once per command call, before the first pick of the loop.
            _selectorPrototype.Create(uidoc);
            var document = uidoc.Document;
            // Each pass is one pick and one transaction group. A break leaves the using block
            // without a commit, so the group of that pass is disposed while still open and Revit
            // rolls back whatever it holds.
            while (true)
            {
                using (var transactionGroup = _transactionFactory.StartTransactionGroup(document, 
                           SelectOrCrossLines.Get_SetIsogypsumElevationNote_caption))
                {
                    // The tuple carries the picked model curves, a drawn crossing line and a
                    // reference to the clicked element. This command passes true as the second
                    // argument, while CheckElevations passes false.
                    var (modelCurves, line, refPoint) = 
                        Modes.PickOrCrossLinesForSetElevation(uidoc.Application, true);
                    
                    // A pick with neither a line nor a reference means the user stopped picking,
                    // and the command ends.
                    if (line == null && refPoint == null)
                        break;

                    // No crossing line was drawn, so this is the pick branch: explicit curves, or
                    // a single clicked curve.
                    if (line == null)
                    {
                        if (modelCurves == null)
                        {
                            break;
                        }
                        // Curves picked directly are used as they are. If the picked set is empty,
                        // the element behind refPoint is cast to ModelCurve and used as a list of
                        // one, so a single click on one curve still gives a working set.
                        var curves = !modelCurves.IsEmpty()
                            ? modelCurves.ToList()
                            : new List<ModelCurve>(){ (ModelCurve) document.GetElement(refPoint) };
                        if (curves.IsEmpty())
                            break;
                        
                        // Elevations are set on exactly these curves. Unlike the crossing branch
                        // below, this branch does not expand them to their chains.
                        _isogypsumElevationControl.SetElevations(uidoc.ActiveGraphicalView, curves);
                        
                        // Options are read again from the document on every pass, so a changed
                        // setting takes effect at the next pick.
                        if (_optionsStorage.LoadOptions(document).CreateCheckElevations)
                        {
                            var modelCurve = (ModelCurve) document.GetElement(refPoint);
                            using (var transactionNote = _transactionFactory.StartTransaction(document, 
                                       SelectOrCrossLines.Get_SetIsogypsumElevationNote_caption))
                            {
                                // The clicked point is projected onto the curve geometry. This
                                // places the note exactly on the curve even when the click landed
                                // slightly beside it.
                                var isogypsumPosition = modelCurve.GeometryCurve.Project(refPoint.GlobalPoint).XYZPoint;
                                _isogypsumElevationNotesGenerator.CreateIsogypsumElevationNote(modelCurve, isogypsumPosition, 
                                        uidoc.ActiveGraphicalView);
                                transactionNote.Commit();
                            }
                        }
                        // Committing the group and continuing starts a new pass, so each pick
                        // becomes its own entry in the undo history.
                        transactionGroup.Commit();
                        continue;
                    }
                    // Holds the ids of every curve that has already been given an elevation during
                    // this pass.
                    var newIsogypsumIds = new HashSet<ElementId>();
                    XYZ intersectXYZ = null;
                    // intersectXYZ is passed by ref, starts as null and is filled by the search.
                    // The builder later uses it as the crossing position for the notes.
                    var crossLines = CrossSearchBL.GetCurvesByCrossing(document, line, ref intersectXYZ, true);
                    // A null result ends the whole command, and the open group is rolled back when
                    // it is disposed.
                    if (crossLines == null)
                        break;
                    // Where is evaluated lazily while foreach advances, so ids added inside the
                    // loop already filter later items. Example: if crossings A and B lie on the
                    // same chain, handling A adds B's curve id, and B is then skipped.
                    foreach (var crossLine in crossLines.Where(w => !w.Isogypsum.IsUnmovable() 
                                 && !newIsogypsumIds.Contains(w.Isogypsum.Id)))
                    {
                        // The crossed curve is expanded to all chained element ids. All of these
                        // are set together and recorded, so the chain is not processed a second
                        // time.
                        var elements = _chainElementsCollector.FindChainedElements(crossLine.Isogypsum).ToList();
                        var modelLines = elements.Select(document.GetElement).Cast<ModelCurve>();
                        _isogypsumElevationControl.SetElevations(uidoc.ActiveGraphicalView, modelLines);
                        foreach (var elementId in elements)
                            newIsogypsumIds.Add(elementId);
                    }

                    if (_optionsStorage.LoadOptions(document).CreateCheckElevations)
                    {
                        if (crossLines != null && crossLines.Any())
                        {
                            // The crossing data is refreshed after the elevations have changed and
                            // before the same collection is handed to the note builder.
                            CrossSearchBL.UpdateCrossLineElevationAfterSetElevation(crossLines);
                            // This uses a plain Transaction instead of the factory, and it is
                            // nested inside the open group.
                            using (var transNew = new Transaction(document))
                            {
                                transNew.Start(SelectOrCrossLines.Get_ChainIsogypsumCrossLineTextNote_caption);
                                _crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(uidoc.ActiveGraphicalView, line, crossLines,
                                    intersectXYZ, true);
                                transNew.Commit();
                            }
                        }
                    }
                    transactionGroup.Commit();
                }
            }
        }

        /// <inheritdoc />
        public void CheckElevations(UIDocument uidoc)
        {
            _selectorPrototype.Create(uidoc);
            var document = uidoc.Document;
            while (true)
            {
                // Each pass gets its own group. Assimilate at the end of a pass merges all of its
                // transactions into a single undo entry.
                using (var tranGroup = new TransactionGroup(document))
                {
                    tranGroup.Start(SelectOrCrossLines.Get_SetIsogypsumElevationNote_caption);
                    
                    // The picked curve set is thrown away. Only the drawn line and the clicked
                    // reference drive the check.
                    var (_, line, refPoint) =
                        Modes.PickOrCrossLinesForSetElevation(uidoc.Application, false);

                    if (line == null && refPoint == null)
                        break;

                    if (line == null)
                    {
                        // The transaction is committed even if the clicked element is neither a
                        // text note nor a model curve. In that case it changes nothing.
                        using (var transactionNote = _transactionFactory.StartTransaction(document, 
                                   SelectOrCrossLines.Get_CheckIsogypsumElevationNote_caption))
                        {
                            // A clicked text note is rotated, and a clicked model curve gets a new
                            // elevation note. One element cannot be both, so at most one of the
                            // two branches acts.
                            if (document.GetElement(refPoint) is TextNote textNote)
                                RotateTextNote(textNote);
                            
                            if (document.GetElement(refPoint) is ModelCurve modelCurve)
                                _isogypsumElevationNotesGenerator.CreateIsogypsumElevationNote(modelCurve, refPoint.GlobalPoint, uidoc.ActiveGraphicalView);
                            transactionNote.Commit();
                        }
                        tranGroup.Assimilate();
                        continue;
                    }

                    XYZ intersectXYZ = null;
                    // Elevations are left unchanged here. Notes are added at the crossing only
                    // when the search finds at least one curve.
                    var crossLines = CrossSearchBL.GetCurvesByCrossing(document, line, ref intersectXYZ, true);
                    if (crossLines != null && crossLines.Any())
                    {
                        using (var transNew = new Transaction(document))
                        {
                            transNew.Start(SelectOrCrossLines.Get_ChainIsogypsumCrossLineTextNote_caption);
                            _crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(uidoc.ActiveGraphicalView, line, crossLines,
                                    intersectXYZ, true);
                            transNew.Commit();
                        }
                    }
                    // A null or empty search result does not end the loop. The group is still
                    // assimilated and the user is asked to pick again.
                    tranGroup.Assimilate();
                }
            }
        }
        
        /// <summary>
        /// Asks whether the whole chain should be changed. Yes expands every curve to its chain,
        /// removes duplicate ids and sets elevations on all of them. No sets only the curves that
        /// were given. Cancel or closing the dialog changes nothing.
        /// </summary>
        private void ShowSetElevationTaskDialog(View view, IEnumerable<ModelCurve> modelLines)
        {
            var dialogResult = new TaskDialog(SelectOrCrossLines.Get_TaskDialog_caption)
            {
                MainInstruction = SelectOrCrossLines.TaskDialogResult_SetIsogypsumElevation_MainInstruction,
                AllowCancellation = true,
                TitleAutoPrefix = false,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
            }.Show();
            switch (dialogResult)
            {
                case TaskDialogResult.Yes:
                {
                    var modelLinesChain = modelLines.SelectMany(CollectIsogypsums).Distinct()
                        .Select(view.Document.GetElement).Cast<ModelCurve>().ToList();
                    _isogypsumElevationControl.SetElevations(view, modelLinesChain);
                    break;
                }
                case TaskDialogResult.No:
                    _isogypsumElevationControl.SetElevations(view, modelLines);
                    break;
            }
        }

        /// <summary>
        /// The text note is wrapped in RevitTextNote, and the wrapper performs the rotation.
        /// </summary>
        private static void RotateTextNote(TextNote textNote)
        {
            var revitTextNote = new RevitTextNote(textNote);
            revitTextNote.Rotate();
        }

        /// <summary>
        /// Written as a method so it can be passed as a method group to SelectMany in the dialog
        /// helper.
        /// </summary>
        private IEnumerable<ElementId> CollectIsogypsums(ModelCurve modelCurve)
        {
            return _chainElementsCollector.FindChainedElements(modelCurve);
        }

        /// <summary>
        /// Delegates completely to the launcher, which lets the user draw a plane and collects the
        /// crossings.
        /// </summary>
        public void CreateIsogypsumsCrossLine(UIApplication uiapp)
        {
            _isogypsumsCrossLineLauncher.Launch(uiapp);
        }

        /// <summary>
        /// Delegates completely to the launcher that sets elevations on the isogypsums crossed by
        /// the drawn plane.
        /// </summary>
        public void SetIsogypsumsElevationByCrossLine(UIApplication uiapp)
        {
            _isogypsumsCrossLineSetElevationLauncher.Launch(uiapp);
        }
    }
}
