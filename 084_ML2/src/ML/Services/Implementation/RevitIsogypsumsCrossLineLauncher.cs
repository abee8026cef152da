/*
 * Launcher whose drawn cross line only creates crossing text notes for the isogypsums it meets.
 * The base class handles the drawing, cleanup and follow-up command.
 */
using Autodesk.Revit.DB;
using ML.Entities.IsogypsumNotes;
using System;

namespace ML.Services.Implementation;

public class RevitIsogypsumsCrossLineLauncher : RevitCrossLineLauncher, IIsogypsumsCrossLineLauncher {
	private readonly IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder;

	public RevitIsogypsumsCrossLineLauncher(IIsogypsumsCrosslineTextNotesBuilder crosslineTextNotesBuilder) {
		this.crosslineTextNotesBuilder = crosslineTextNotesBuilder;
	}

	protected override void ProcessCrossLine(ReferencePlane crossLine) {
		crosslineTextNotesBuilder.CreateIsogypsumCrosslineTextNotes(crossLine);
	}

	public override string GetUpdaterName() {
		return State.Language.commandCreateCrosslineIsogypsums;
	}

	public override string GetAdditionalInformation() {
		return State.Language.crossLineSelectIsogypsums;
	}

	/// <summary>
	/// Differs from the set-elevation launcher's GUID, so the two launchers register as separate
	/// updaters.
	/// </summary>
	protected override Guid GetUpdaterGuid() {
		return new Guid("28e4f049-4c9c-4fb6-bb7f-3291bd552970");
	}

	protected override string GetCommandId() {
		return "ID_WALL_SWEEPS";
	}
}
