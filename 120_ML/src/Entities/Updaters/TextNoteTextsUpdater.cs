/*
 * Turns an edit of an elevation text note's text into a change of curve elevation. Each modified,
 * non-hidden note's text is parsed as a length and added to the note's base value. The linked
 * chain of model curves is moved onto a new horizontal sketch plane at that height, and the note
 * is shifted by the same vertical offset. Every note that was not rejected for unparsable text is
 * then listed in a warning dialog whose three command links detach, delete or update those notes.
 * The synchronise-with-central flag pauses the updater, as in ModelCurvesUpdater.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ML.Entities.ElementChain;
using ML.Entities.IsogypsumNotes;
using ML.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ML.Entities.Updaters
{
	public class TextNoteTextsUpdater : IElementUpdater
	{
		private readonly IIsogypsumElevationTextNoteStorage _elevationTextNoteStorage;
		private readonly IChainElementsCollector _chainElementsCollector;
		private readonly IModelQueryFactory _modelQueryFactory;
		private readonly UpdaterId _updaterId;
		private bool _synchronisationProcess;

		public TextNoteTextsUpdater(AddInId addInId,
			IIsogypsumElevationTextNoteStorage elevationTextNoteStorage,
			IChainElementsCollector chainElementsCollector,
			IModelQueryFactory modelQueryFactory)
		{
			_elevationTextNoteStorage = elevationTextNoteStorage;
			_chainElementsCollector = chainElementsCollector;
			_modelQueryFactory = modelQueryFactory;
			_updaterId = new UpdaterId(addInId, new Guid("B3C89CE1-A97F-4929-A31E-5C4CCDDE620F"));
			_synchronisationProcess = false;
		}

		public void Execute(UpdaterData data)
		{
			if (_synchronisationProcess)
				return;
			var document = data.GetDocument();
			// Notes the storage reports as hidden are skipped.
			var touchedTextNotes = data.GetModifiedElementIds()
				.Select(document.GetElement)
				.Cast<TextNote>()
				.Where(n => _elevationTextNoteStorage.IsHided(n) == false)
				.ToList();
			if (touchedTextNotes.IsEmpty())
				return;
			//Это согласует взаимоположение цепочек и надписей в случае, например, редактирования надписи.
			var notesLookup = queryIsogypsums(document)
				.GroupBy(_elevationTextNoteStorage.GetIsogypsumIdentity)
				.ToDictionary(g => g.Key, g => g.First());
			// Shared across all notes in one call, so a chain reached through several notes is
			// moved only once.
			var movedChains = new HashSet<ElementId>();
			// The predicate moves elements as a side effect, and ToList makes it run exactly once
			// per note, in order. A note is dropped only when its text does not parse.
			var notes = touchedTextNotes
				.Where(note => setTextNoteElevation(note, notesLookup, movedChains))
				.Select(n => new RevitTextNote(n))
				.ToList();
			if (notes.IsEmpty())
				return;
			// Cancellation is disabled, so the user must pick one of the three command links. Any
			// other result leaves the notes unchanged.
			var dialog = new TaskDialog(LoadTexst.Instance.GetLangValue("OptionKeepDialogTitle"))
			{
				MainIcon = TaskDialogIcon.TaskDialogIconWarning,
				MainInstruction = LoadTexst.Instance.GetLangValue("OptionKeepMainInstruction"),
				AllowCancellation = false,
				TitleAutoPrefix = false
			};
			dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, LoadTexst.Instance.GetLangValue("CommandLink1"));
			dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, LoadTexst.Instance.GetLangValue("CommandLink2"));
			dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink3, LoadTexst.Instance.GetLangValue("CommandLink3"));
			switch (dialog.Show())
			{
				case TaskDialogResult.CommandLink1:
					foreach (var note in notes)
						note.DetachFromIsogypsum();
					break;
				case TaskDialogResult.CommandLink2:
					document.Delete(notes.Select(i => i.Id).ToList());
					break;
				case TaskDialogResult.CommandLink3:
					foreach (var note in notes)
						note.UpdateIsogypsumElevationValue();
					break;
			}
		}

		/// <summary>
		/// Worked example: text "7.5" parses to 7.5 and a base value of 2.5 gives a desired
		/// elevation of 10. With the chain plane at Z = 4, delta is (0, 0, 6), the new plane passes
		/// through (0, 0, 10), and the note moves up 6.
		/// </summary>
		private bool setTextNoteElevation(TextNote note, IDictionary<Guid, ModelCurve> notesLookup, HashSet<ElementId> movedChains)
		{
			var document = note.Document;
			// A note with no linked curve returns true without any move, so it still appears in
			// the dialog.
			if (notesLookup.TryGetValue(_elevationTextNoteStorage.GetTextNoteIsogypsumIdentity(note), out var chain) == false)
				return true;
			// The chain was already moved through another note in this call, so this note is
			// neither moved nor re-linked.
			if (movedChains.Contains(chain.Id))
				return true;
			if (UnitFormatUtils.TryParse(document.GetUnits(), SpecTypeId.Length, note.Text.Trim(), out var desiredLabelValue) == false)
				return false;
			var baseLabelValue = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(note);
			var desiredChainElevation = baseLabelValue + desiredLabelValue;

			var chainPlane = chain.SketchPlane.GetPlane();
			var chainElevation = chainPlane.Origin.Z;
			var planeOriginDelta = new XYZ(0, 0, chainPlane.Origin.Z);
			var delta = (desiredChainElevation - chainElevation) * XYZ.BasisZ;
			var movedPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, planeOriginDelta + delta);
			ElementTransformUtils.MoveElements(document, new List<ElementId> { note.Id }, delta);
			_elevationTextNoteStorage.SetData(note, chain);
			// Ids the collector reports as chained to this curve, minus any already moved.
			var chainedElements = _chainElementsCollector.FindChainedElements(chain)
				.Where(id => movedChains.Contains(id) == false)
				.Select(document.GetElement)
				.Cast<ModelCurve>()
				.ToList();
			// One new sketch plane is created and shared by every curve in the chain.
			var plane = SketchPlane.Create(document, movedPlane);
			foreach (var element in chainedElements)
			{
				element.SketchPlane = plane;
				movedChains.Add(element.Id);
			}
			return true;
		}

		public UpdaterId GetUpdaterId() { return _updaterId; }

		public ChangePriority GetChangePriority()
		{
			return ChangePriority.MEPCoordination;
		}

		public string GetUpdaterName()
		{
			return "ResourceManager";
		}

		public string GetAdditionalInformation()
		{
			return LoadTexst.Instance.GetLangValue("DescriptionUpdates");
		}

		public ElementFilter GetFilter()
		{
			return _modelQueryFactory.CreateIsogypsumElevationTextNotesFilter();
		}
		public ChangeType GetChangeType()
		{
			// Only general changes are requested, so Execute reads only the modified ids.
			return Element.GetChangeTypeAny();
		}

		public void SynchronisationStarted(object sender, DocumentSynchronizingWithCentralEventArgs e)
		{
			_synchronisationProcess = true;
		}

		public void SynchronisationFinished(object sender, DocumentSynchronizedWithCentralEventArgs e)
		{
			_synchronisationProcess = false;
		}

		/// <summary>
		/// OfType drops any element passing the filter that is not a ModelCurve.
		/// </summary>
		private IEnumerable<ModelCurve> queryIsogypsums(Document document)
		{
			var collector = new FilteredElementCollector(document);
			var filter = _modelQueryFactory.CreateIsogypsumWithTextNoteIdentityFilter();
			IEnumerable<ModelCurve> result = collector.WherePasses(filter).OfType<ModelCurve>();
			return result;
		}
	}
}
