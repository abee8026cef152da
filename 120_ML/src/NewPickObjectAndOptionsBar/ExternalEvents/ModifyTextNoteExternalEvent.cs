/*
 * Applies the options chosen in the check-elevation view model to the selected text notes when
 * Revit runs this external event. It reads the shared SelectionModifyTab view model and stops
 * unless every selected element is a TextNote. It then edits all notes inside one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.Entities.IsogypsumNotes;
using ML.NewPickObjectAndOptionsBar.View.ViewEvents;
using ML.NewPickObjectAndOptionsBar.View.ViewModels;

namespace ML.NewPickObjectAndOptionsBar.ExternalEvents
{
	public class ModifyTextNoteExternalEvent : IExternalEventHandler
	{
		public ModifyTextNoteExternalEvent()
		{
		}

		public void Execute(UIApplication app)
		{
			var doc = app.ActiveUIDocument.Document;

			if (SelectionModifyTab.ViewModelManager == null)
				return;
			if (SelectionModifyTab.ViewModelManager.ViewModel == null)
				return;
			// Only a ModifyCheckElevationViewModel is handled; any other type ends the call.
			if (!(SelectionModifyTab.ViewModelManager.ViewModel is ModifyCheckElevationViewModel viewModel)) return;

			if (!viewModel.SelectedTextNotes.CheckIfNotEmpty())
				return;

			List<Element> elements
				= null;
			elements = viewModel.SelectedTextNotes.Select(id => doc.GetElement(id)).ToList();
			if (!elements.CheckIfNotEmpty())
				return;
			bool isAllTextNotes = elements.All(element => element is TextNote);
			if (!isAllTextNotes)
				return;

			using(Transaction tr = new Transaction(doc))
			{
				tr.Start("Modify Check Elevation");
				foreach (TextNote textNote in elements.Cast<TextNote>())
				{
					if (viewModel.KeepReadable != null)
						textNote.KeepRotatedTextReadable = viewModel.KeepReadable.Value;
					// A line type id equal to the string form of InvalidElementId means no type
					// was chosen, so the note keeps its type.
					if (viewModel.SelectedLineType.Id != ElementId.InvalidElementId.ToString())
					{
						ElementId typeId
							= null;
						typeId = ElementId.Parse(viewModel.SelectedLineType.Id);
						textNote.ChangeTypeId(
							typeId);
					}
					// Stores the chosen base id on the note, then writes the note's elevation
					// minus the base elevation as text in the document's length units. For
					// example, elevation 12.5 with base 2.5 gives 10, formatted.
					if (viewModel.SelectedElevationBase.Id != string.Empty)
					{
						RevitIsogypsumElevationTextNoteStorage
							.SetDataToElevationBaseIdForTextNote(textNote, viewModel.SelectedElevationBase.Id);
						var baseElevation = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(textNote);
						var elevation = RevitIsogypsumElevationTextNoteStorage.GetElevation(textNote);
						var elevationResult
							= elevation - baseElevation;
						var elevationInString = UnitFormatUtils.Format(doc.GetUnits(), SpecTypeId.Length, elevationResult, false);
						textNote.Text
							= elevationInString;
					}
				}
				tr.Commit();
			}
		}

		public string GetName()
		{
			return "Modify Check Elevation";
		}
	}
}
