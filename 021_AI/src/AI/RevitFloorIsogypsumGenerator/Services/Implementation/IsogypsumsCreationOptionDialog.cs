/*
 * Shows a Revit dialog that collects a step value, a line style, a level entry and a set of picked
 * floor or roof elements, and returns them as a dialog result or a cancel. PromptIsogypsumStep
 * saves the current selection, gathers line styles and builds a grouped level list. It then hands
 * off to either the creation window or the update window, depending on allowEmpty. Each window is
 * shown modeless while a loop restarts a multi-pick processor, carrying earlier picks forward,
 * until the window reports a state other than None. The saved selection object is disposed in a
 * finally block once either path returns or throws.
 */
namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Data;
	using Entities;
	using global::Autodesk.Revit.DB;
	using global::Autodesk.Revit.UI;
	using global::Autodesk.Revit.UI.Selection;
	using ViewModels;
	using NordeZa.InterfaceTools.WindowTools;
	using NordeZa.Localization;
	using NordeZa.Localization.Enumerations;
	using Views.WPF;
	using global::WizardPickObjects.MultiPickObject;
	using global::WizardPickObjects.MultiPickObject.Entities;
	using Window = System.Windows.Window;

	/// <summary>
	/// Also acts as an IWin32Window whose Handle is the Revit main window handle recorded at the
	/// start of each prompt.
	/// </summary>
	public class IsogypsumsCreationOptionDialog(
		ILineStylesCollector lineStylesCollector,
		ISaveSelectionFactory saveSelectionFactory,
		ISelectionFiltersFactory selectionFiltersFactory) : IIsogypsumsCreationOptionDialog, System.Windows.Forms.IWin32Window
	{
		private readonly ILineStylesCollector _lineStylesCollector = lineStylesCollector;
		private readonly ISaveSelectionFactory _saveSelectionFactory = saveSelectionFactory;
		private readonly ISelectionFiltersFactory _selectionFiltersFactory = selectionFiltersFactory;

		#region Implementation of IWin32Window

		/// <summary>
		/// Hidden from the debugger view; it stays IntPtr.Zero until PromptIsogypsumStep calls
		/// SetHandle.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IntPtr _handle;

		public IntPtr Handle => _handle;

		private void SetHandle(IntPtr value) => _handle = value;

		#endregion

		#region Implementation of IIsogypsumsCreationOptionDialog

		public IsogypsumsCreationOptionsDialogResult PromptIsogypsumStep(UIApplication uiApplication,
			IsogypsumsCreationDefaults defaults, bool allowEmpty, System.Collections.Generic.IEnumerable<Reference> preSelectedElements)
		{
			var uiDocument = uiApplication.ActiveUIDocument;
			var document = uiDocument.Document;

			SetHandle(uiApplication.MainWindowHandle);
			// Disposed in the finally block whether the prompt returns or throws; the
			// null-conditional there tolerates a null result from the factory.
			var resetSelectionObject = this._saveSelectionFactory.SaveSelection(uiDocument.Selection);
			try
			{
				var lineStyleViewModels = this._lineStylesCollector.FindLineStyles(document)
					.Select(x => new LineStyleViewModel(x)).ToList();

				// Unit and accuracy of the project's length format, used only to display each
				// level's elevation in its label.
				var unitType = document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
				var doublesAccuracy = document.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

				// The three special entries come before all levels, so index 0 is the
				// NeedCalculate entry whenever obligatory mode falls back to the first item.
				var clLevelTypes = new System.Collections.Generic.List<clLevelType>
				{
					new(Language.GetFunctionLocalName(LangItem.NeedCalculate), "NeedCalculate",
						Language.GetFunctionLocalName(LangItem.Special)),
					new(Language.GetFunctionLocalName(LangItem.MultiValue), "MultiValue",
						Language.GetFunctionLocalName(LangItem.Special)),
					new(Language.GetFunctionLocalName(LangItem.Mixed), "Mixed",
						Language.GetFunctionLocalName(LangItem.Special))
				};

				var levelIds = new FilteredElementCollector(document).OfClass(typeof(Level)).ToElementIds().ToList();
				foreach (var levelId in levelIds)
				{
					// The collector is filtered to Level, so this cast yields a Level for every
					// id.
					var level = document.GetElement(levelId) as Level;
					// Converted from internal units to the display unit, then snapped by RoundUp.
					// For example, an elevation of 3.14159 with accuracy 0.01 becomes
					// Math.Round(314.159) * 0.01 = 3.14, giving a label such as "Name: 3.14" whose
					// Id is the ElementId text.
					var elevation = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, unitType);
					clLevelTypes.Add(new clLevelType(level.Name + ": " +
					                                 this.RoundUp(doublesAccuracy, elevation),
						level.Id.ToString(), Language.GetFunctionLocalName(LangItem.Level)));
				}

				// Free mode ignores defaults and allows blank entries; obligatory mode applies
				// defaults and requires a positive step.
				return allowEmpty
					? this.PromptStepInFreeMode(lineStyleViewModels, clLevelTypes, uiApplication,
						preSelectedElements)
					: this.PromptStepInObligatoryMode(defaults, lineStyleViewModels, clLevelTypes, uiApplication,
						preSelectedElements);
			}
			finally
			{
				resetSelectionObject?.Dispose();
			}
		}

		private IsogypsumsCreationOptionsDialogResult PromptStepInObligatoryMode(
			IsogypsumsCreationDefaults defaults,
			System.Collections.Generic.IReadOnlyCollection<LineStyleViewModel> lineStyleViewModels,
			System.Collections.Generic.List<clLevelType> clLevelTypes,
			UIApplication uiApplication,
			System.Collections.Generic.IEnumerable<Reference> preSelectedElements)
		{
			var document = uiApplication.ActiveUIDocument.Document;
			var window = new IsogypsumsCreationWindow();
			this.SetWindowLocation(window, uiApplication);
			foreach (var lineStyleViewModel in lineStyleViewModels)
			{
				window.LineStylesCombobox.Items.Add(lineStyleViewModel);
			}

			// Selects the line style matching the default category, else the first style in the
			// list.
			var selectedLineCategory = defaults?.LineStyleCategory ?? ElementId.InvalidElementId;
			window.LineStylesCombobox.SelectedItem =
				lineStyleViewModels.FirstOrDefault(x => x.LineStyle.Equals(selectedLineCategory))
				?? lineStyleViewModels.FirstOrDefault();
			// Grouping by the Group property splits the combo box into the Special entries and the
			// Level entries.
			var listCollection = new ListCollectionView(clLevelTypes)
			{
				GroupDescriptions = { new PropertyGroupDescription("Group") }
			};
			window.LevelsComboBox.ItemsSource = listCollection;
			if (defaults != null)
			{
				window.StepControl.InternalValue = defaults.Step;
				// Level defaults are matched by Id string against both special ids and level
				// ElementId text; with no match the first entry is selected.
				var selectedLevels = clLevelTypes.Where(x => x.Id.Equals(defaults.ClLevelTypeId));
				if (selectedLevels.Any())
				{
					window.LevelsComboBox.SelectedItem = selectedLevels.First();
				}
				else if (clLevelTypes.Count > 0)
				{
					window.LevelsComboBox.SelectedItem = clLevelTypes[0];
				}
			}
			else
			{
				// Without defaults the step starts at 1 and the NeedCalculate entry is selected.
				window.StepControl.InternalValue = 1;
				window.LevelsComboBox.SelectedItem = clLevelTypes[0];
			}

			window.StepControl.RevitDocument = uiApplication.ActiveUIDocument.Document;
			window.StepControl.AdditionalActions =
				new EnvironmentTextBox.RelayCommandWithResult(window.IsOnlyPositiveWithoutZero);
			var selectionFilter = this._selectionFiltersFactory.CreateFloorOrRoofSelectionFilter();

			// DoNotClose after both pick kinds keeps the processor running, so the user can keep
			// adding elements while the window is open.
			var multipickProcessorOptions = new PickProcessorOptions
			{
				PromptPickRectangle = Language.GetFunctionLocalName(LangItem.SelectElements),
				PromptPickObject = Language.GetFunctionLocalName(LangItem.SelectElements),
				UseLinks = false,
				IteratingOverElementsByTab = true,
				PickObjectSelectionFilter = selectionFilter,
				RectangleSelectionFilter = selectionFilter,
				CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.DoNotClose,
				CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.DoNotClose,
				UsePickObjectToRectangleSwitch = true
			};

			PickProcessor pickProcessor = null;
			var references = preSelectedElements;
			var windowState = Views.WindowState.None;
			// Show rather than ShowDialog keeps the window modeless, so Revit picking can run
			// alongside it.
			window.Show();
			// Each pass creates a fresh PickProcessor seeded with the references gathered so far,
			// so picks accumulate across restarts. The window state is read before the references,
			// and the loop ends once the window sets WindowSuccessResult to anything but None.
			while (windowState == Views.WindowState.None)
			{
				pickProcessor = new PickProcessor(document, multipickProcessorOptions, SelectionMode.SelectWithoutStart);
				pickProcessor.Start(references);
				windowState = window.WindowSuccessResult;
				references = pickProcessor.GetSelectedElements();
			}

			// Any state other than OK, such as closing the window, returns Cancel.
			if (window.WindowSuccessResult != Views.WindowState.IsOkPressed)
			{
				return IsogypsumsCreationOptionsDialogResult.Cancel();
			}

			var lineStyleViewModel = (LineStyleViewModel)window.LineStylesCombobox.SelectedItem;
			var clLevelType = (clLevelType)window.LevelsComboBox.SelectedItem;
			// An unparsed step or one below 0.00001 also cancels. For example, a step of 0 returns
			// Cancel even though OK was pressed.
			var isParsed = window.StepControl.IsParsed;
			if (!isParsed)
			{
				return IsogypsumsCreationOptionsDialogResult.Cancel();
			}

			if (window.StepControl.InternalValue < 0.00001)
			{
				return IsogypsumsCreationOptionsDialogResult.Cancel();
			}

			// Obligatory mode always reports false for the structural flag; element ids come from
			// the last pick pass.
			return IsogypsumsCreationOptionsDialogResult.Success(
				window.StepControl.InternalValue,
				lineStyleViewModel.LineStyle,
				clLevelType.Id,
				false,
				references.Select(x => x.ElementId).ToList());
		}

		/// <summary>
		/// Uses the update window and a filter for floors with gypsums, and lets the step and level
		/// be left blank.
		/// </summary>
		private IsogypsumsCreationOptionsDialogResult PromptStepInFreeMode(
			System.Collections.Generic.IEnumerable<LineStyleViewModel> lineStyleViewModels,
			System.Collections.Generic.List<clLevelType> clLevelTypes,
			UIApplication uiApplication,
			System.Collections.Generic.IEnumerable<Reference> preSelectedElements)
		{
			var document = uiApplication.ActiveUIDocument.Document;
			var window = new IsogypsumsUpdateWindow();
			this.SetWindowLocation(window, uiApplication);
			foreach (var lineStyleViewModel in lineStyleViewModels)
			{
				window.LineStylesCombobox.Items.Add(lineStyleViewModel);
			}

			// A blank entry with empty Id and Group is inserted at index 0 and selected by
			// default. Unless the user picks a level, the returned level id is an empty string.
			clLevelTypes.Insert(0, new clLevelType(string.Empty, string.Empty, string.Empty));
			var listCollection = new ListCollectionView(clLevelTypes)
			{
				GroupDescriptions = { new PropertyGroupDescription("Group") }
			};
			window.LevelsComboBox.ItemsSource = listCollection;
			window.LevelsComboBox.SelectedItem = clLevelTypes[0];

			// The step starts at 0 and accepts only positive numbers; the field can also be
			// cleared.
			window.StepControl.InternalValue = 0;
			window.StepControl.PositiveNegative = EnvironmentTextBox.NumberType.OnlyPositive;
			window.StepControl.RevitDocument = uiApplication.ActiveUIDocument.Document;
			window.StepControl.AdditionalActions =
				new EnvironmentTextBox.RelayCommandWithResult(window.IsOnlyPositiveWithoutZero);

			var selectionFilter = this._selectionFiltersFactory.CreateFloorsWithGypsumsSelectionFilter(document);

			var multipickProcessorOptions = new PickProcessorOptions
			{
				PromptPickRectangle = Language.GetFunctionLocalName(LangItem.SelectElements),
				PromptPickObject = Language.GetFunctionLocalName(LangItem.SelectElements),
				UseLinks = false,
				IteratingOverElementsByTab = true,
				PickObjectSelectionFilter = selectionFilter,
				RectangleSelectionFilter = selectionFilter,
				CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.DoNotClose,
				CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.DoNotClose,
				UsePickObjectToRectangleSwitch = true
			};

			PickProcessor pickProcessor = null;
			var references = preSelectedElements;
			var windowState = Views.WindowState.None;
			window.Show();
			while (windowState == Views.WindowState.None)
			{
				pickProcessor = new PickProcessor(document, multipickProcessorOptions, SelectionMode.SelectWithoutStart);
				pickProcessor.Start(references);
				windowState = window.WindowSuccessResult;
				references = pickProcessor.GetSelectedElements();
			}

			if (window.WindowSuccessResult != Views.WindowState.IsOkPressed)
			{
				return IsogypsumsCreationOptionsDialogResult.Cancel();
			}

			var lineStyleViewModel = (LineStyleViewModel)window.LineStylesCombobox.SelectedItem;
			// When no line style is selected, InvalidElementId is returned in its place.
			var lineStyle = lineStyleViewModel?.LineStyle ?? ElementId.InvalidElementId;

			var clLevelType = (clLevelType)window.LevelsComboBox.SelectedItem;
			// Empty step text yields a success with a null step. Otherwise InternalValue is
			// returned without the 0.00001 check used in obligatory mode.
			var isEmptyStep = string.IsNullOrEmpty(window.StepControl.Text);
			if (isEmptyStep)
			{
				return IsogypsumsCreationOptionsDialogResult.Success(
					null,
					lineStyle,
					clLevelType.Id,
					window.IsSeriesToStructural.IsChecked.Value,
					references.Select(x => x.ElementId).ToList());
			}

			return IsogypsumsCreationOptionsDialogResult.Success(
				window.StepControl.InternalValue,
				lineStyle,
				clLevelType.Id,
				window.IsSeriesToStructural.IsChecked.Value,
				references.Select(x => x.ElementId).ToList());
		}

		/// <summary>
		/// Rounds to the nearest multiple of value, not upward. Math.Round uses banker's rounding
		/// by default, so original 2.5 with value 1 gives 2, and 3.5 gives 4.
		/// </summary>
		private double RoundUp(double value, double original)
		{
			var roundUp = (Math.Round(original / value, 0) * value);

			return roundUp;
		}

		/// <summary>
		/// Places the window at the point from WindowProvider, with manual startup location so Top
		/// and Left take effect.
		/// </summary>
		private void SetWindowLocation(Window window, UIApplication uiApplication)
		{
			var locationPointWindowForm = WindowProvider.GetLocationPoint(uiApplication);
			window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
			window.Top = locationPointWindowForm.Y;
			window.Left = locationPointWindowForm.X;
		}

		#endregion
	}
}
