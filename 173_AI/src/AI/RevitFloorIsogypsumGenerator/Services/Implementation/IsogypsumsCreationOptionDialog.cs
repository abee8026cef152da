/*
 * Collects the options for isogypsum lines in Revit. The public entry point gathers the document's
 * line styles and a grouped list of levels: three fixed pseudo entries plus every Level with its
 * rounded elevation. It then opens the creation window, or the update window when allowEmpty is
 * true. Each window is shown non-modally while a pick processor runs in a loop, so the user can
 * keep selecting model elements until the window leaves its None state. Each pass starts from the
 * previous pass's picks, and closing without OK returns Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using EnvironmentTextBox;
using AI.RevitFloorIsogypsumGenerator.Entities;
using AI.RevitFloorIsogypsumGenerator.ViewModels;
using AI.RevitFloorIsogypsumGenerator.Views;
using AI.RevitFloorIsogypsumGenerator.Views.WPF;
using WizardPickObjects.MultiPickObject;
using WizardPickObjects.MultiPickObject.Entities;
using static NordeZa.InterfaceTools.WindowTools;
using WindowState = AI.RevitFloorIsogypsumGenerator.Views.WindowState;

namespace AI.RevitFloorIsogypsumGenerator.Services.Implementation
{
    /// <summary>
    ///     Диалоговое окно взаимодействия
    /// </summary>
    public class IsogypsumsCreationOptionDialog : IIsogypsumsCreationOptionDialog, System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// The line style collector, the disposable selection scope that wraps the whole dialog,
        /// and the factory that builds the pick filter for each dialog mode.
        /// </summary>
        private readonly ILineStylesCollector _lineStylesCollector;
        private readonly ISaveSelectionFactory _saveSelectionFactory;
        private readonly ISelectionFiltersFactory _selectionFiltersFactory;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="lineStylesCollector">Коллектор стилей линий</param>
        /// <param name="saveSelectionFactory">Фабрика необходимости сохранения выбора</param>
        /// <param name="selectionFiltersFactory">Фабрика фильтров выбора объектов гипсов</param>
        public IsogypsumsCreationOptionDialog(ILineStylesCollector lineStylesCollector,
            ISaveSelectionFactory saveSelectionFactory, ISelectionFiltersFactory selectionFiltersFactory)
        {
            _lineStylesCollector = lineStylesCollector;
            _saveSelectionFactory = saveSelectionFactory;
            _selectionFiltersFactory = selectionFiltersFactory;
        }

        /// <inheritdoc/>
        public IntPtr Handle { get; private set; }

        /// <inheritdoc />
        public IsogypsumsCreationOptionsDialogResult PromptIsogypsumStep(
            UIApplication uiApplication,
            IsogypsumsCreationDefaults defaults,
            bool allowEmpty,
            IEnumerable<Reference> preSelectedElements)
        {
            var uidoc = uiApplication.ActiveUIDocument;
            var doc = uidoc.Document;

            //Сохранить хендл окна Revit. Требуется для MessageBox
            Handle = uiApplication.MainWindowHandle;

            // The returned object is disposed when either private dialog returns, so the level
            // gathering and the whole pick loop run inside this scope.
            using (_saveSelectionFactory.SaveSelection(uidoc.Selection))
            {
                //Коллекция стилей линий для комбобокса
                var lineStylesRead =
                    _lineStylesCollector.FindLineStyles(doc).Select(c => new LineStyleViewModel(c)).ToList();

                // The document's length unit and its display accuracy are used only to format the
                // elevation shown in each level label.
                var lenUnit = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();

                var accuracy = doc.GetUnits().GetFormatOptions(SpecTypeId.Length).Accuracy;

                //Коллекция уровней для комбобокса
                var levelsRead = new List<clLevelType>
                {
                    new clLevelType(Localizer.Translate(Constants.TextBlockEmptyLevel), "-1", Localizer.Translate(Constants.ContentEmpty)),
                    new clLevelType(Localizer.Translate(Constants.TextBlockStandardLevel), "-2", Localizer.Translate(Constants.ContentEmpty)),
                    new clLevelType(Localizer.Translate(Constants.TextBlockActiveView), "-3", Localizer.Translate(Constants.ContentEmpty))
                };

                // The list already starts with three fixed entries with Ids "-1", "-2" and "-3"
                // under the empty group, so it is never empty. Real levels follow in collector
                // order.
                var levelCollector = new FilteredElementCollector(doc);
                var levelsId = levelCollector.OfClass(typeof(Level)).ToElementIds().ToList();

                foreach (var levelId in levelsId)
                {
                    var element = doc.GetElement(levelId);
                    var level = element as Level;
                    // ProjectElevation is in internal units, so it is converted to the document's
                    // length unit before rounding.
                    var elev = UnitUtils.ConvertFromInternalUnits(level.ProjectElevation, lenUnit);

                    // The label is the name, the LevelElevation constant, then the elevation
                    // snapped to the accuracy step. The Id is the level's ElementId as a string,
                    // and that string is what goes into the dialog result.
                    levelsRead.Add(new clLevelType(level.Name + Constants.LevelElevation + RoundNumber(accuracy, elev),
                        level.Id + string.Empty, Localizer.Translate(Constants.ContentLevel)));
                }

                //Собственно окно
                return allowEmpty
                    ? PromptIsogypsumStep(lineStylesRead, levelsRead, uiApplication, preSelectedElements)
                    : PromptIsogypsumStep(defaults, lineStylesRead, levelsRead, uiApplication, preSelectedElements);
            }
        }

        /// <summary>
        ///     Команда создания гипсов
        /// </summary>
        /// <param name="isogypsumsCreationDefaults">Значения по умолчанию</param>
        /// <param name="lineStylesRead">Коллекция стилей линий</param>
        /// <param name="levelsRead">Коллекция уровней</param>
        /// <param name="uiApplication">Revit UI</param>
        /// <param name="preSelectedElements">Предварительно выбранные элементы</param>
        /// <returns>Результат выбора</returns>
        private IsogypsumsCreationOptionsDialogResult PromptIsogypsumStep(
            IsogypsumsCreationDefaults isogypsumsCreationDefaults,
            IReadOnlyCollection<LineStyleViewModel> lineStylesRead,
            List<clLevelType> levelsRead,
            UIApplication uiApplication,
            IEnumerable<Reference> preSelectedElements)
        {
            // In this window UnitsComboBox holds the line styles and LineStyleComboBox holds the
            // levels. The update window uses the two combo boxes the other way round.
            var window = new IsogypsumsCreationWindow();
            SetWindowLocation(window, uiApplication);
                
            foreach (var lineStyle in lineStylesRead)
            {
                window.UnitsComboBox.Items.Add(lineStyle);
            }

            //Получение стиля линий
            var lineStyleId = isogypsumsCreationDefaults?.LineStyleCategory ?? ElementId.InvalidElementId;

            //Выбор стиля линии
            window.UnitsComboBox.SelectedItem = lineStylesRead.FirstOrDefault(o => o.LineStyle == lineStyleId) ?? lineStylesRead.FirstOrDefault();

            //Коллекция вида, которая группирует уровни в группы
            ListCollectionView view = new ListCollectionView(levelsRead);
            // Grouping by GroupName splits the dropdown into the pseudo entries and the real
            // levels.
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(clLevelType.GroupName)));
            window.LineStyleComboBox.ItemsSource = view;

            //Если значение было до этого, то вставим его
            if (isogypsumsCreationDefaults != null)
            {
                // With defaults, the step is restored and the level is looked up by comparing each
                // entry's Id with the string form of lineStyleId. With no match, the first pseudo
                // entry is chosen.
                window.StepTextBox.InternalValue = isogypsumsCreationDefaults.Step;
                var level = levelsRead.Where(o => o.Id == lineStyleId.ToString()).ToList();

                if (level.Any())
                {
                    window.LineStyleComboBox.SelectedItem = level.First();
                }
                else
                {
                    if (levelsRead.Count > 0)
                    {
                        window.LineStyleComboBox.SelectedItem = levelsRead[0];
                    }
                }
            }
            else
            {
                // Without defaults, the step starts at 1. Index 0 exists because the three pseudo
                // entries are always present.
                window.StepTextBox.InternalValue = 1;
                window.LineStyleComboBox.SelectedItem = levelsRead[0];
            }

            //Количество знаков после запятой в документе
            window.StepTextBox.RevitDocument = uiApplication.ActiveUIDocument.Document;
            window.StepTextBox.AdditionalActions = new RelayCommandWithResult(window.IsOnlyPositiveWithoutZero);

            // Clicks and rectangles use the same prompt and the floor-or-roof filter. Links are
            // off, Tab cycles through overlapping elements, and the picker stays active after each
            // pick.
            var selectionFilter = _selectionFiltersFactory.CreateFloorOrRoofSelectionFilter();
            var multiPickOptions = new PickProcessorOptions
            {
                PromptPickRectangle = Localizer.Translate(Constants.SelectPrompt),
                PromptPickObject = Localizer.Translate(Constants.SelectPrompt),
                UseLinks = false,
                IteratingOverElementsByTab = true,
                PickObjectSelectionFilter = selectionFilter,
                RectangleSelectionFilter = selectionFilter,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                UsePickObjectToRectangleSwitch = true
            };
            var processor = default(PickProcessor);
            var filtered = preSelectedElements;
            var windowResult = WindowState.None;
            // The window is opened with Show, not ShowDialog, so it stays open beside the pick
            // session. Its WindowSuccessResult is read after each pick run.
            window.Show();

            // Each pass creates a fresh processor seeded with the previous picks, reads the window
            // state, and then stores the picks. The picks made in the final pass are therefore
            // still kept after the loop exits.
            while (windowResult == WindowState.None)
            {
                processor = new PickProcessor(uiApplication.ActiveUIDocument.Document, multiPickOptions, SelectionMode.ElementsInBothFilters);
                processor.Start(filtered);
                windowResult = window.WindowSuccessResult;
                filtered = processor.GetSelectedElements();
            }
            
            // Any final state other than IsOkPressed cancels and drops the picks.
            if (window.WindowSuccessResult != WindowState.IsOkPressed)
            {
                return IsogypsumsCreationOptionsDialogResult.Cancel();
            }

            var lsvm = (LineStyleViewModel)window.UnitsComboBox.SelectedItem;

            var levelComb = (clLevelType)window.LineStyleComboBox.SelectedItem;
            // A step that did not parse, or one below 1E-5 (zero, negative or tiny), also ends in
            // Cancel instead of a result.
            bool stepValidation = window.StepTextBox.IsParsed;

            if (!stepValidation)
            {
                return IsogypsumsCreationOptionsDialogResult.Cancel();
            }

            if (window.StepTextBox.InternalValue < 1E-5)
            {
                return IsogypsumsCreationOptionsDialogResult.Cancel();
            }

            // In creation mode the all-floors flag is always false. The element ids come from the
            // processor's last selection.
            return IsogypsumsCreationOptionsDialogResult.Success(
                window.StepTextBox.InternalValue,
                lsvm.LineStyle,
                levelComb.Id,
                false,
                filtered.Select(c => c.ElementId).ToList());
        }

        /// <summary>
        ///     Команда обновления гипсов
        /// </summary>
        /// <param name="lineStylesRead">Коллекция стилей линий</param>
        /// <param name="levelsRead">Коллекция уровней</param>
        /// <param name="uiApplication">Revit UI</param>
        /// <param name="preSelectedElements">Предварительно выбранные элементы</param>
        /// <returns>Результат выбора</returns>
        private IsogypsumsCreationOptionsDialogResult PromptIsogypsumStep(
            IEnumerable<LineStyleViewModel> lineStylesRead,
            List<clLevelType> levelsRead,
            UIApplication uiApplication,
            IEnumerable<Reference> preSelectedElements)
        {
            // No line style is preselected here, so the line style choice can remain empty.
            var window = new IsogypsumsUpdateWindow();
            SetWindowLocation(window, uiApplication);

            foreach (var lineStyleRead in lineStylesRead)
            {
                window.LineStyleComboBox.Items.Add(lineStyleRead);
            }

            // Inserts a blank entry with an empty Id at the front of the caller's list, which
            // changes that list, and selects it. By default, no level is chosen and the result
            // carries an empty level id.
            levelsRead.Insert(0, new clLevelType(string.Empty, string.Empty, string.Empty));

            var view = new ListCollectionView(levelsRead);
            view.GroupDescriptions.Add(new PropertyGroupDescription(nameof(clLevelType.GroupName)));
            window.UnitsComboBox.ItemsSource = view;

            //Выбор уровня
            window.UnitsComboBox.SelectedItem = levelsRead[0];

            // The step starts at 0 and the text box accepts any sign. An empty text box later
            // produces a result with no step.
            window.StepTextBox.InternalValue = 0;

            window.StepTextBox.PositiveNegative = NumberType.All;

            //Количество знаков после запятой в документе
            window.StepTextBox.RevitDocument = uiApplication.ActiveUIDocument.Document;
            window.StepTextBox.AdditionalActions = new RelayCommandWithResult(window.IsOnlyPositiveWithoutZero);

            var doc = uiApplication.ActiveUIDocument.Document;
            // The filter comes from the factory's floors-with-gypsums method and is built for this
            // document. The other pick options match creation mode.
            var selectionFilter = _selectionFiltersFactory.CreateFloorsWithGypsumsSelectionFilter(doc);
            var multiPickOptions = new PickProcessorOptions
            {
                PromptPickRectangle = Localizer.Translate(Constants.SelectPrompt),
                PromptPickObject = Localizer.Translate(Constants.SelectPrompt),
                UseLinks = false,
                IteratingOverElementsByTab = true,
                PickObjectSelectionFilter = selectionFilter,
                RectangleSelectionFilter = selectionFilter,
                CloseAfterPickObjectSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                CloseAfterRectangleSelection = PickProcessorOptions.ActionAfterSelection.StayActive,
                UsePickObjectToRectangleSwitch = true
            };
            var processor = default(PickProcessor);
            var filtered = preSelectedElements;
            var windowResult = WindowState.None;

            window.Show();

            // Same polling loop as in creation mode: a new processor for each pass, seeded with
            // the last picks, until the window state leaves None.
            while (windowResult == WindowState.None)
            {
                processor = new PickProcessor(doc, multiPickOptions, SelectionMode.ElementsInBothFilters);
                processor.Start(filtered);
                windowResult = window.WindowSuccessResult;
                filtered = processor.GetSelectedElements();
            }
            
            if (window.WindowSuccessResult != WindowState.IsOkPressed)
            {
                return IsogypsumsCreationOptionsDialogResult.Cancel();
            }

            var lsvm = window.LineStyleComboBox.SelectedItem as LineStyleViewModel;
            // The as-cast with its fallback turns an empty line style choice into InvalidElementId
            // instead of throwing.
            var lineStyle = lsvm?.LineStyle ?? ElementId.InvalidElementId;

            var levelComb = (clLevelType)window.UnitsComboBox.SelectedItem;
            // Here the only check is that the text is non-empty. Unlike creation mode, there is no
            // parse or lower-bound check, so zero and negative values reach the result.
            var stepValidation = !string.IsNullOrEmpty(window.StepTextBox.Text);

            if (!stepValidation)
            {
                // Empty text gives a Success with a null step, together with the chosen line
                // style, the level id, the checkbox state and the picked ids.
                return IsogypsumsCreationOptionsDialogResult.Success(
                    null,
                    lineStyle,
                    levelComb.Id,
                    window.ApplyToAllFloorsCheckBox.IsChecked.Value,
                    filtered.Select(c => c.ElementId).ToList());
            }

            return IsogypsumsCreationOptionsDialogResult.Success(
                window.StepTextBox.InternalValue,
                lineStyle,
                levelComb.Id,
                window.ApplyToAllFloorsCheckBox.IsChecked.Value,
                filtered.Select(c => c.ElementId).ToList());
        }

        /// <summary>
        /// Rounds first to the nearest multiple of second using Math.Round's default
        /// round-half-to-even rule. For example, 3.14159 with step 0.01 gives 314.159 → 314 → 3.14,
        /// and 0.125 with step 0.25 gives 0.5 → 0 → 0.
        /// </summary>
        private double RoundNumber(double second, double first)
        {
            var m = Math.Round(first / second, 0) * second;
            return m;
        }

        private void SetWindowLocation(Window window, UIApplication uiApplication)
        {
            // A manual startup location is needed for Top and Left to take effect. It is set
            // before Show, so the window opens at the point supplied by WindowProvider.
            var location = WindowProvider.GetLocationPoint(uiApplication);

            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Top = location.Y;
            window.Left = location.X;
        }
    }
}
