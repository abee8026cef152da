/*
 * Launcher whose drawn cross line sets elevations. Each cleanly crossed isogypsum has its whole
 * chain of model curves set through the elevation control in the active view. When the stored
 * option is on, the model is regenerated and crossing notes are built for the same line. Updater
 * name, description, GUID and follow-up command are supplied for the base launcher.
 */
using Autodesk.Revit.DB;
using ML.Entities.CrossLine;
using ML.Entities.ElementChain;
using ML.Entities.Elevations;
using ML.Entities.IsogypsumNotes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ML.Services.Implementation;

public class RevitIsogypsumCrossLineSetElevationLauncher : RevitCrossLineLauncher, IIsogypsumsCrossLineSetElevationLauncher {
	private readonly IIsogypsumElevationControl isogypsumElevationControl;
	private readonly IChainElementsCollector elementCollector;
	private readonly ICrossLineIntersectionCollector crossLineIntersectionCollector;
	private readonly IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder;
	private readonly IIsogypsumToolsOptionsStorage optionsStorage;

	public RevitIsogypsumCrossLineSetElevationLauncher(IIsogypsumElevationControl isogypsumElevationControl, IChainElementsCollector chainElementsCollector,
		ICrossLineIntersectionCollector crossLineIntersectionCollector, IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder,
		IIsogypsumToolsOptionsStorage optionsStorage) {
		this.isogypsumElevationControl = isogypsumElevationControl;
		this.elementCollector = chainElementsCollector;
		this.crossLineIntersectionCollector = crossLineIntersectionCollector;
		this.crosslineTextNotesBuilder = crosslineTextNotesBuilder;
		this.optionsStorage = optionsStorage;
	}

	public override string GetUpdaterName() {
		return State.Language.commandSetElevationsByCrossLine;
	}

	public override string GetAdditionalInformation() {
		return State.Language.crosslineByIsogypsum;
	}

	/// <summary>
	/// A fixed GUID keeps the UpdaterId the same across launches, so the base class's registration
	/// check finds an earlier registration.
	/// </summary>
	protected override Guid GetUpdaterGuid() {
		return new Guid("9d160147-cf4a-49c8-98c8-2ddcc80487c7");
	}

	protected override string GetCommandId() {
		return "ID_VIEW_SWITCH_WINDOWS";
	}

	/// <summary>
	/// Runs from the base Execute before the helper plane is deleted, so crossLine is still valid
	/// here.
	/// </summary>
	protected override void ProcessCrossLine(ReferencePlane crossLine) {
		List<CrossLineIntersection> list = this.crossLineIntersectionCollector.FindIsogypsums(crossLine).ToList();
		HashSet<ElementId> set = new HashSet<ElementId>();
		Document document = crossLine.Document;
		View activeView = document.ActiveView;
		foreach (var item in list.Where(x => x.Status == CrossLineIntersectionStatus.Ok)) {
			var list2 = elementCollector.FindChainedElements(item.Isogypsum).ToList();
			var enumerable = list2.Select(document.GetElement).Cast<ModelCurve>();
			isogypsumElevationControl.SetElevations(activeView, enumerable);
			foreach (var element in list2) {
				set.Add(element);
			}
		}
		if (!optionsStorage.LoadOptions(document).CreateCheckElevations) {
			return;
		}
		// Regenerates so that the notes built next read geometry that includes the elevations just
		// set.
		document.Regenerate();
		crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(crossLine);
	}
}
