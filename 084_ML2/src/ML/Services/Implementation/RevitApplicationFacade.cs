/*
 * Puts the add-in's elevation features behind one facade. At startup it registers seven document
 * updaters, chains their execution order and initialises the ribbon. It also runs the interactive
 * set-elevation and check-elevation loops, and hands the cross-line commands to their launchers.
 * The interactive loops use a picker that returns one of three things: a cross line, a picked
 * reference, or a set of model curves. Each pass of a loop is wrapped in its own transaction
 * group, so one pick can be undone as a unit.
 */
using System.Linq;
using ML.Entities;
using ML.Entities.CrossLine;
using ML.Entities.ElementChain;
using ML.Entities.Elevations;
using ML.Entities.IsogypsumNotes;
using ML.Entities.Ribbon;
using ML.Entities.Updaters;
using ML.NewPickObjectAndOptionsBar.CrossLines.Storages;
using ML.NewPickObjectAndOptionsBar.Main;
using ML.Utils.Extensions;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.Services.Implementation;

/// <summary>
/// Holds only collaborators injected through the constructor; it keeps no per-call state between
/// commands.
/// </summary>
public class RevitApplicationFacade : IApplicationFacade {
	private readonly IDocumentSelectorPrototype documentSelectorPrototype;
	private readonly IChainElementsCollector elementCollector;
	private readonly ITransactionFactory transactionFactory;
	private readonly IModelLinesRibbon modelLinesRibbon;
	private readonly IIsogypsumElevationNotesGenerator isogypsumElevationNotesGenerator;
	private readonly IUpdaterRegistrator updaterRegistrator;
	private readonly IIsogypsumElevationTextNoteStorage elevationTextNoteStorage;
	private readonly IIsogypsumsCrossLineLauncher _isogypsumsCrossLineLauncher;
	private readonly IIsogypsumsCrossLineSetElevationLauncher _isogypsumsCrossLineSetElevationLauncher;
	private readonly IIsogypsumElevationControl isogypsumElevationControl;
	private readonly IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder;
	private readonly ICrossLineIntersectionCollector crossLineIntersectionCollector;
	private readonly IIsogypsumToolsOptionsStorage optionsStorage;
	private readonly IModelQueryFactory _modelQueryFactory;

	public RevitApplicationFacade(IDocumentSelectorPrototype selectorPrototype, IChainElementsCollector chainElementsCollector, ITransactionFactory transactionFactory,
		IModelLinesRibbon modelLinesRibbon, IIsogypsumElevationNotesGenerator isogypsumElevationNotesGenerator, IUpdaterRegistrator updaterRegistrator,
		IIsogypsumElevationTextNoteStorage elevationTextNoteStorage, IIsogypsumsCrossLineLauncher isogypsumsCrossLineLauncher,
		IIsogypsumsCrossLineSetElevationLauncher isogypsumsCrossLineSetElevationLauncher, IIsogypsumElevationControl isogypsumElevationControl, IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder,
		ICrossLineIntersectionCollector crossLineIntersectionCollector, IIsogypsumToolsOptionsStorage optionsStorage, IModelQueryFactory modelQueryFactory) {
		documentSelectorPrototype = selectorPrototype;
		elementCollector = chainElementsCollector;
		this.transactionFactory = transactionFactory;
		this.modelLinesRibbon = modelLinesRibbon;
		this.isogypsumElevationNotesGenerator = isogypsumElevationNotesGenerator;
		this.updaterRegistrator = updaterRegistrator;
		this.elevationTextNoteStorage = elevationTextNoteStorage;
		_isogypsumsCrossLineLauncher = isogypsumsCrossLineLauncher;
		_isogypsumsCrossLineSetElevationLauncher = isogypsumsCrossLineSetElevationLauncher;
		this.isogypsumElevationControl = isogypsumElevationControl;
		this.crosslineTextNotesBuilder = crosslineTextNotesBuilder;
		this.crossLineIntersectionCollector = crossLineIntersectionCollector;
		this.optionsStorage = optionsStorage;
		_modelQueryFactory = modelQueryFactory;
	}

	/// <summary>
	/// Each updater is built with the add-in id so its UpdaterId is unique to this add-in, then
	/// handed to the registrator. The SetExecutionOrder calls that follow need all of them to be
	/// registered first.
	/// </summary>
	public void Start(UIControlledApplication application) {
		var isogypsumsByFloorCreationUpdater = new IsogypsumsByFloorCreationUpdater(application.ActiveAddInId, elevationTextNoteStorage, _modelQueryFactory, crosslineTextNotesBuilder, crossLineIntersectionCollector);
		_ = updaterRegistrator.RegisterUpdater(application, isogypsumsByFloorCreationUpdater);

		var textNoteTextUpdater = new TextNoteTextsUpdater(application.ActiveAddInId, elevationTextNoteStorage, elementCollector, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, textNoteTextUpdater);

		var modelCurvesUpdater = new ModelCurvesUpdater(application.ActiveAddInId, elevationTextNoteStorage, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, modelCurvesUpdater);

		var brokenElevationTextNotesUpdater = new BrokenElevationTextNotesUpdater(application.ActiveAddInId, elevationTextNoteStorage, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, brokenElevationTextNotesUpdater);

		var brokenElevationNotesByMovementChanges = new ElevationUpdater(application.ActiveAddInId, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, brokenElevationNotesByMovementChanges);

		var envModelLinesTxtElevationBaseUpdater = new EnvModelLinesTxtElevationBaseUpdater(application.ActiveAddInId, elevationTextNoteStorage, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, envModelLinesTxtElevationBaseUpdater);

		var environmentTextTxtPbUpdater = new EnvModelLinesTxtPBPorSurveyPointElevationUpdater(application.ActiveAddInId, elevationTextNoteStorage, _modelQueryFactory);
		_ = updaterRegistrator.RegisterUpdater(application, environmentTextTxtPbUpdater);

		// Main chain: floor-driven creation, then text note texts, then model curves, then the
		// environment base-elevation text, then the PB/survey-point text.
		UpdaterRegistry.SetExecutionOrder(isogypsumsByFloorCreationUpdater.GetUpdaterId(), textNoteTextUpdater.GetUpdaterId());
		UpdaterRegistry.SetExecutionOrder(textNoteTextUpdater.GetUpdaterId(), modelCurvesUpdater.GetUpdaterId());
		UpdaterRegistry.SetExecutionOrder(modelCurvesUpdater.GetUpdaterId(), envModelLinesTxtElevationBaseUpdater.GetUpdaterId());
		UpdaterRegistry.SetExecutionOrder(envModelLinesTxtElevationBaseUpdater.GetUpdaterId(), environmentTextTxtPbUpdater.GetUpdaterId());

		// Second branch after the model-curves updater: broken-text-note repair runs next, and the
		// movement-based elevation updater runs after it.
		UpdaterRegistry.SetExecutionOrder(modelCurvesUpdater.GetUpdaterId(), brokenElevationTextNotesUpdater.GetUpdaterId());
		UpdaterRegistry.SetExecutionOrder(brokenElevationTextNotesUpdater.GetUpdaterId(), brokenElevationNotesByMovementChanges.GetUpdaterId());

		// The movement-based elevation updater must also come after floor-driven creation, so it
		// sees the isogypsums that creation added.
		UpdaterRegistry.SetExecutionOrder(isogypsumsByFloorCreationUpdater.GetUpdaterId(), brokenElevationNotesByMovementChanges.GetUpdaterId());

		modelLinesRibbon.Initialize(application);
	}

	/// <summary>
	/// Repeats pick-and-apply until the picker returns nothing. A point pick sets elevations on the
	/// picked curves. A cross-line pick sets elevations on every chain the line crosses cleanly.
	/// When the stored option asks for check elevations, annotations are added inside the same
	/// group.
	/// </summary>
	public void SetElevations(UIDocument uidoc) {
		documentSelectorPrototype.Create(uidoc);

		var document = uidoc.Document;

		// Each pass gets a fresh transaction group, so undo steps back one pick at a time.
		while (true) {
			using var transaction = transactionFactory.StartTransactionGroup(document, State.Language.commandSetElevations);

			var pickCrossSetElevation = Modes.PickOrCrossLinesForSetElevation(uidoc.Application, true);
			// Neither a cross line nor a reference means the user cancelled; the loop ends without
			// committing this pass's group.
			if (pickCrossSetElevation.crossLine == null && pickCrossSetElevation.reference == null) {
				break;
			}

			if (pickCrossSetElevation.crossLine == null) {
				if (pickCrossSetElevation.modelCurves == null) {
					break;
				}

				// A pre-selection of model curves wins. Otherwise the single picked element is
				// used, which must be a ModelCurve for the cast to succeed.
				var enumerable = !pickCrossSetElevation.modelCurves.IsEmpty()
					? pickCrossSetElevation.modelCurves.ToList()
					: new List<ModelCurve> { (ModelCurve)document.GetElement(pickCrossSetElevation.reference) };

				if (enumerable.IsEmpty()) {
					break;
				}

				isogypsumElevationControl.SetElevations(uidoc.ActiveGraphicalView, enumerable);

				// The options are re-read on each pass, so changes made while the tool runs take
				// effect on the next pick.
				if (optionsStorage.LoadOptions(document).CreateCheckElevations) {
					using var subTransaction = transactionFactory.StartTransaction(document, State.Language.transactionAdjustmentElevation, false);
					var element = (ModelCurve)document.GetElement(pickCrossSetElevation.reference);
					// Projects the pick point onto the picked curve so the note sits on the line,
					// not where the cursor was. The picked reference is used even when several
					// pre-selected curves were processed.
					var xyzPoint = element.GeometryCurve.Project(pickCrossSetElevation.reference.GlobalPoint).XYZPoint;
					isogypsumElevationNotesGenerator.CreateIsogypsumElevationNote(element, xyzPoint, uidoc.ActiveGraphicalView);
					subTransaction.Commit();
				}
				transaction.Commit();
				continue;
			}

			var traceCrossLine = pickCrossSetElevation.crossLine;
			XYZ xYZ = null;
			// Returns the intersections between the cross line and the isogypsums, and also fills
			// xYZ, which the note builder later uses as a placement point.
			var crossLineIntersectionList = CrossSearchBL.GetCurvesByCrossing(document, traceCrossLine, out xYZ, true);
			if (crossLineIntersectionList == null) {
				break;
			}

			HashSet<ElementId> tmpIntIds = new HashSet<ElementId>();
			foreach (var item in
			        crossLineIntersectionList.Where(x => x.Status == CrossLineIntersectionStatus.Ok)) {
				// Expands the crossed isogypsum to every chained curve, so the whole contour gets
				// the same elevation, not just the segment the line hit.
				var crossLineElements = this.elementCollector.FindChainedElements(item.Isogypsum).ToList();
				var res = crossLineElements.Select(document.GetElement).Cast<ModelCurve>();
				isogypsumElevationControl.SetElevations(uidoc.ActiveGraphicalView, res);

				foreach (var crossLineEl in crossLineElements) {
					tmpIntIds.Add(crossLineEl);
				}
			}

			// The cross-line elevations are refreshed before the notes are created, so the notes
			// reflect the values just set.
			if (optionsStorage.LoadOptions(document).CreateCheckElevations && crossLineIntersectionList is { } && crossLineIntersectionList.Any()) {
				CrossSearchBL.UpdateCrossLineElevationAfterSetElevation(crossLineIntersectionList);
				using Transaction tr = new Transaction(document);
				tr.Start(State.Language.commandNewAdjustmentNotes);
				crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(uidoc.ActiveGraphicalView, traceCrossLine, crossLineIntersectionList, xYZ, true);
				tr.Commit();
			}


			transaction.Commit();
		}
	}

	/// <summary>
	/// Same pick loop as SetElevations, but the picker is called with false and nothing is changed
	/// except annotations. A picked text note is rotated. A picked model curve gets a check note at
	/// the pick point. A cross line gets a set of crossing notes.
	/// </summary>
	public void CheckElevations(UIDocument uidoc) {
		documentSelectorPrototype.Create(uidoc);

		var document = uidoc.Document;

		while (true) {
			using var transactionGroup = new TransactionGroup(document);
			// Each pass is grouped and merged into one undo step by Assimilate at the end.
			transactionGroup.Start(State.Language.transactionAdjustmentElevation);

			var res = Modes.PickOrCrossLinesForSetElevation(uidoc.Application, false);

			if (res.crossLine == null && res.reference == null) {
				break;
			}

			if (res.crossLine == null) {
				using var transaction = transactionFactory.StartTransaction(document, State.Language.transactionAdjustment, false);

				// Both type checks run against the same element, so at most one branch applies to
				// a given pick.
				if (document.GetElement(res.reference) is TextNote textNote) {
					RotateTextNote(textNote);
				}

				if (document.GetElement(res.reference) is ModelCurve modelCurve) {
					// Unlike SetElevations, the raw GlobalPoint is used here without projecting it
					// onto the curve.
					isogypsumElevationNotesGenerator.CreateIsogypsumElevationNote(modelCurve, res.reference.GlobalPoint, uidoc.ActiveGraphicalView);
				}

				transaction.Commit();
			}
			else {
				XYZ xYZ = null;
				var res2 = CrossSearchBL.GetCurvesByCrossing(document, res.crossLine, out xYZ, true);

				// An empty or null crossing result makes no notes, but the pass still assimilates
				// its group.
				if (res2 is { } && res2.Any()) {
					using Transaction transaction = new Transaction(document);
					transaction.Start(State.Language.commandNewAdjustmentNotes);
					crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(uidoc.ActiveGraphicalView, res.crossLine, res2, xYZ, true);
					transaction.Commit();
				}
			}

			transactionGroup.Assimilate();
		}
	}

	public void CreateIsogypsumsCrossLine(UIApplication uiapp) {
		_isogypsumsCrossLineLauncher.Launch(uiapp);
	}

	public void SetIsogypsumsElevationByCrossLine(UIApplication uiapp) {
		_isogypsumsCrossLineSetElevationLauncher.Launch(uiapp);
	}

	/// <summary>
	/// Wraps the note in RevitTextNote and calls its Rotate.
	/// </summary>
	private static void RotateTextNote(TextNote textNote) {
		RevitTextNote revitTextNote = new RevitTextNote(textNote);
		revitTextNote.Rotate();
	}
}
