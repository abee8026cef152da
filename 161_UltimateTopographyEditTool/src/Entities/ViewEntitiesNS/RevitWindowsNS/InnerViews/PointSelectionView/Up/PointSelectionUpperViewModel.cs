/*
 * Backs the upper part of the point selection panel through WPF bindings: it holds a point
 * elevation, an elevation to add, tool toggle states, a selection label and button visibilities,
 * and raises PropertyChanged on each change. The point elevation is kept twice, as text relative
 * to the selected elevation type and as an absolute double. The PointElevation setter,
 * SelectedElevationTypeElement and SetPointElevation keep the two in step using the base elevation
 * of the selected type and of the first FFL type. Command handlers do no editing themselves; each
 * stores a PostAction in IoCContainer.CurrentState and sends an Esc keystroke. GetElevation,
 * GetAddedElevation and GetSettings hand parsed values back to callers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class PointSelectionUpperViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Label for SelectedElementsStringType when points and split lines are both highlighted;
        /// also the label set at construction.
        /// </summary>
        private const string ElementsString = "Element";
        /// <summary>
        /// Label when only points are highlighted, and the fallback when neither kind is found.
        /// </summary>
        private const string PointsString = "Point";
        /// <summary>
        /// Label when split lines are highlighted but no points are.
        /// </summary>
        private const string SplitLinesString = "Split Line";

        /// <summary>
        /// Shown instead of a number when SetPointElevation receives null, so there is no single
        /// elevation to display.
        /// </summary>
        private const string TextForVariousElevations = "<Varies>";
        private Document _document;
        private string _pointElevation;
        private SolidColorBrush _textBoxBrush;
        private ListCollectionView _elevationTypeElements;
        private ElevationTypeElement _selectedElevationTypeElement;
        private string _numberOfPoints;
        private string _addedElevation;
        private bool _isAddedElevationValueValid;
        private SolidColorBrush _textBoxBrushAddedElevation;
        private bool _isAlignButtonPushed;
        private bool _isMoveButtonPushed;
        private bool _isCopyButtonPushed;
        private bool _isDeleteButtonPushed;
        private bool _isMultiple;
        private Visibility _isMultipleVisibility;
        /// <summary>
        /// Absolute elevation behind PointElevation: typed value + selected base − internal origin.
        /// It is null after unparsable text or SetPointElevation(null), and while null
        /// RecalculateStringValue leaves the text alone.
        /// </summary>
        private double? _pointsElevationDoubleValue;
        /// <summary>
        /// Base elevation of the first FFL element, or 0 when there is none. It is fixed at
        /// construction and used as the common reference in both conversion directions.
        /// </summary>
        private readonly double _internalOriginElevation;
        private string _selectedElementsStringType;
        private Visibility _splitLinesInterpolateVisibility;
        private Visibility _filterButtonVisibility;

        public PointSelectionUpperViewModel(Document document, PointsSelectionInitialSettings initialSettings)
        {
            Document = document;
            // Filled first, because GetInternalOriginElevation and GetSelectedElevationType both
            // read this view.
            ElevationTypeElements = CollectElevationTypeElements();
            _internalOriginElevation = GetInternalOriginElevation();
            SelectedElementsStringType = ElementsString;
            SetMultipleVisibility(false);
            // The setter calls RecalculateStringValue, which returns at once here because no
            // absolute elevation exists yet.
            SelectedElevationTypeElement = GetSelectedElevationType(initialSettings);
            // Goes through the AddedElevation setter, so the formatted initial value is validated
            // and its brush set.
            AddedElevation = IoCContainer.UnitsConverter.Format(initialSettings.AddElevationValue);
        }

        /// <summary>
        /// Searches only the view built by CollectElevationTypeElements, which holds valid entries
        /// only, so an invalid FFL entry counts as absent and gives 0.
        /// </summary>
        private double GetInternalOriginElevation()
        {
            var elevationTypeElement = ElevationTypeElements.Cast<ElevationTypeElement>()
                .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.FFL));


            if (elevationTypeElement is null)
            {
                return 0;
            }

            return elevationTypeElement.BaseElevation;
        }


        /// <summary>
        /// Prefers the valid entry whose type matches the saved settings, then the first valid
        /// entry, and returns null when the view has no valid entries.
        /// </summary>
        private ElevationTypeElement GetSelectedElevationType(PointsSelectionInitialSettings initialSettings)
        {
            var elevationTypeElement = ElevationTypeElements.Cast<ElevationTypeElement>()
                .Where(x => x.IsValid)
                .FirstOrDefault(x => x.ElevationType.Equals(initialSettings.ElevationType));
            if (elevationTypeElement is null)
            {
                elevationTypeElement = ElevationTypeElements.Cast<ElevationTypeElement>()
                    .FirstOrDefault(x => x.IsValid);
            }

            return elevationTypeElement;
        }

        /// <summary>
        /// Builds the view from valid elements only and groups them by ElevationTypeGroup, so a
        /// bound list shows them under group headers. When GroupDescriptions is null, the ungrouped
        /// view is returned.
        /// </summary>
        private ListCollectionView CollectElevationTypeElements()
        {
            var service = IoCContainer.ResolveMain<IElevationTypeElementsManager>();
            var elementTypeElements = service.GetElements();
            var listCollectionView = new ListCollectionView(elementTypeElements.Where(x => x.IsValid).ToList());
            var groupDescription = listCollectionView.GroupDescriptions;
            if (groupDescription is null)
            {
                return listCollectionView;
            }

            groupDescription.Add(new PropertyGroupDescription(nameof(ElevationTypeElement.ElevationTypeGroup)));
            return listCollectionView;
        }

        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }

        public string PointElevation
        {
            get => _pointElevation;
            set
            {
                // Stored before validation because RecalculateAbsoluteValue re-reads
                // PointElevation rather than taking the value as an argument.
                _pointElevation = value;
                var isElevationValueValid = CheckElevationValue(value);
                TextBoxBrush = isElevationValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                if (isElevationValueValid)
                {
                    // Example: first FFL base 10, selected type base 25 and text "3" give 3 + 25 −
                    // 10 = 18 as the absolute value.
                    RecalculateAbsoluteValue();
                }
                else
                {
                    // Once cleared, GetElevation returns null and a later type switch will not
                    // rewrite the text.
                    _pointsElevationDoubleValue = null;
                }

                OnPropertyChanged(nameof(PointElevation));
            }
        }

        /// <summary>
        /// Parses the current text again; if parsing fails, the previous absolute value stays as it
        /// was.
        /// </summary>
        private void RecalculateAbsoluteValue()
        {
            if (IoCContainer.ResolveMain<IUnitsConverter>().Parse(PointElevation, out double doubleValue))
            {
                _pointsElevationDoubleValue =
                    doubleValue + SelectedElevationTypeElement.BaseElevation - _internalOriginElevation;
            }
        }

        public SolidColorBrush TextBoxBrush
        {
            get => _textBoxBrush;
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged(nameof(TextBoxBrush));
            }
        }

        /// <summary>
        /// Sets both text and absolute value from outside without using the PointElevation setter,
        /// so the text is not re-parsed. The brush is forced valid even when the text is the
        /// "&lt;Varies&gt;" placeholder.
        /// </summary>
        public void SetPointElevation(double? value)
        {
            _pointsElevationDoubleValue = value;
            _pointElevation = GetStringValue(value);
            TextBoxBrush = ViewColors.ValidBrush;
            OnPropertyChanged(nameof(PointElevation));
        }

        /// <summary>
        /// Inverse of RecalculateAbsoluteValue: absolute 18 with selected base 25 and origin 10
        /// gives 18 − 25 + 10 = 3, then formatted by the units converter.
        /// </summary>
        private string GetStringValue(double? value)
        {
            if (!value.HasValue)
            {
                return TextForVariousElevations;
            }

            var stringValue = value.Value - SelectedElevationTypeElement.BaseElevation + _internalOriginElevation;
            return IoCContainer.ResolveMain<IUnitsConverter>().Format(stringValue);
        }

        private bool CheckElevationValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return IoCContainer.UnitsConverter.Parse(text, out _);
        }

        /// <summary>
        /// Returns null for blank or unparsable text, otherwise the absolute value cached by the
        /// setters and SetPointElevation.
        /// </summary>
        public double? GetElevation()
        {
            if (string.IsNullOrWhiteSpace(PointElevation))
            {
                return null;
            }
            if (!CheckElevationValue(PointElevation))
            {
                return null;
            }

            return _pointsElevationDoubleValue;
        }

        public ListCollectionView ElevationTypeElements
        {
            get => _elevationTypeElements;
            set
            {
                _elevationTypeElements = value;
                OnPropertyChanged(nameof(ElevationTypeElements));
            }
        }

        public ElevationTypeElement SelectedElevationTypeElement
        {
            get => _selectedElevationTypeElement;
            set
            {
                _selectedElevationTypeElement = value;
                OnPropertyChanged(nameof(SelectedElevationTypeElement));
                // Re-expresses the stored absolute elevation relative to the new type, so a switch
                // changes the displayed number rather than the height.
                RecalculateStringValue();
            }
        }

        private void RecalculateStringValue()
        {
            if (!_pointsElevationDoubleValue.HasValue)
            {
                return;
            }

            // Example: absolute 18, origin 10 and a new type with base 10 show 18 − 10 + 10 = 18.
            // Assigning through the PointElevation setter then re-derives the absolute value from
            // the formatted text.
            var value = _pointsElevationDoubleValue.Value - SelectedElevationTypeElement.BaseElevation +
                        _internalOriginElevation;
            PointElevation = IoCContainer.ResolveMain<IUnitsConverter>().Format(value);
        }

        public string NumberOfPoints
        {
            get => _numberOfPoints;
            set
            {
                _numberOfPoints = value;
                OnPropertyChanged(nameof(NumberOfPoints));
            }
        }

        public string AddedElevation
        {
            get => _addedElevation;
            set
            {
                _addedElevation = value;
                // Validity and brush are both updated before the AddedElevation notification is
                // raised.
                IsAddedElevationValueValid = CheckValue(AddedElevation);
                TextBoxBrushAddedElevation =
                    IsAddedElevationValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                OnPropertyChanged(nameof(AddedElevation));
            }
        }

        public bool IsAddedElevationValueValid
        {
            get => _isAddedElevationValueValid;
            set
            {
                _isAddedElevationValueValid = value;
                OnPropertyChanged(nameof(IsAddedElevationValueValid));
            }
        }

        public SolidColorBrush TextBoxBrushAddedElevation
        {
            get => _textBoxBrushAddedElevation;
            set
            {
                _textBoxBrushAddedElevation = value;
                OnPropertyChanged(nameof(TextBoxBrushAddedElevation));
            }
        }

        /// <summary>
        /// Each of these getters builds a new RelayCommand on every read, and all handlers below
        /// follow one pattern.
        /// </summary>
        public RelayCommand AddElevationCommand => new RelayCommand(AddElevation);
        public RelayCommand SetElevationCommand => new RelayCommand(SetElevation);
        public RelayCommand DeletePointsCommand => new RelayCommand(DeletePoints);
        public RelayCommand MovePointsCommand => new RelayCommand(MovePoints);
        public RelayCommand CopyPointsCommand => new RelayCommand(CopyPoints);
        public RelayCommand AlignPointsCommand => new RelayCommand(AlignPoints);

        public RelayCommand FilterCommand => new RelayCommand(Filter);

        public RelayCommand InterpolateCommand => new RelayCommand(Interpolate);

        /// <summary>
        /// Like every handler below, it records the requested action in shared state and then sends
        /// Esc through PressKey; nothing in this class carries the action out.
        /// </summary>
        private void Interpolate(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.InterpolateSplitLine;
            IoCContainer.PressKey.Esc();
        }

        private void Filter(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Filter;
            IoCContainer.PressKey.Esc();
        }

        private void AlignPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Align;
            IoCContainer.PressKey.Esc();
        }

        private void CopyPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Copy;
            IoCContainer.PressKey.Esc();
        }

        private void MovePoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Move;
            IoCContainer.PressKey.Esc();
        }

        private void DeletePoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Delete;
            IoCContainer.PressKey.Esc();
        }

        private void AddElevation(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.AddElevation;
            IoCContainer.PressKey.Esc();
        }

        private void SetElevation(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.SetElevation;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Returns null when AddedElevation is blank or does not parse. The second Parse result is
        /// not checked because CheckValue has just confirmed the text parses.
        /// </summary>
        public double? GetAddedElevation()
        {
            if (!CheckValue(AddedElevation))
            {
                return null;
            }

            IoCContainer.UnitsConverter.Parse(AddedElevation, out var value);
            return value;
        }

        /// <summary>
        /// Same test as CheckElevationValue, used for the added elevation text.
        /// </summary>
        private bool CheckValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            return IoCContainer.UnitsConverter.Parse(text, out _);
        }

        public bool IsAlignButtonPushed
        {
            get => _isAlignButtonPushed;
            set
            {
                _isAlignButtonPushed = value;
                OnPropertyChanged(nameof(IsAlignButtonPushed));
            }
        }

        public bool IsMoveButtonPushed
        {
            get => _isMoveButtonPushed;
            set
            {
                _isMoveButtonPushed = value;
                OnPropertyChanged(nameof(IsMoveButtonPushed));
            }
        }

        public bool IsCopyButtonPushed
        {
            get => _isCopyButtonPushed;
            set
            {
                _isCopyButtonPushed = value;
                OnPropertyChanged(nameof(IsCopyButtonPushed));
            }
        }

        public bool IsDeleteButtonPushed
        {
            get => _isDeleteButtonPushed;
            set
            {
                _isDeleteButtonPushed = value;
                OnPropertyChanged(nameof(IsDeleteButtonPushed));
            }
        }

        /// <summary>
        /// Resets the four tool toggles, and each assignment raises its own notification.
        /// </summary>
        public void UncheckAllToolIcons()
        {
            IsAlignButtonPushed = false;
            IsMoveButtonPushed = false;
            IsDeleteButtonPushed = false;
            IsCopyButtonPushed = false;
        }

        public bool IsMultiple
        {
            get => _isMultiple;
            set
            {
                _isMultiple = value;
                OnPropertyChanged(nameof(IsMultiple));
            }
        }

        public Visibility IsMultipleVisibility
        {
            get => _isMultipleVisibility;
            set
            {
                _isMultipleVisibility = value;
                OnPropertyChanged(nameof(IsMultipleVisibility));
            }
        }

        public string SelectedElementsStringType
        {
            get => _selectedElementsStringType;
            set
            {
                _selectedElementsStringType = value;
                OnPropertyChanged(nameof(SelectedElementsStringType));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Hidden rather than Collapsed, so in WPF the element keeps its layout space while
        /// invisible.
        /// </summary>
        public void SetMultipleVisibility(bool isVisible)
        {
            IsMultipleVisibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// An unparsable AddedElevation is saved as 0 rather than failing. The method reads
        /// SelectedElevationTypeElement.ElevationType, so an element must be selected.
        /// </summary>
        public PointsSelectionInitialSettings GetSettings()
        {
            var addedElevationStringValue = AddedElevation;
            var success = IoCContainer.UnitsConverter.Parse(addedElevationStringValue, out double addedElevationValue);
            var valueToSave = success ? addedElevationValue : 0;
            return new PointsSelectionInitialSettings(SelectedElevationTypeElement.ElevationType, valueToSave);
        }

        /// <summary>
        /// Asks the highlighted-elements manager for the current highlights and sets the label from
        /// whether any points and any split lines are among them.
        /// </summary>
        public void SetSelectionTypeString()
        {
            var elements = IoCContainer.ResolveMain<IHighlightedTopoElementsManager>().GetHighlightedElements();
            var anyPointsSelected = elements.Any(x => x.Type.Equals(TopoHighlightedElementType.TopoPoint));
            var anyCreasesSelected = elements.Any(x => x.Type.Equals(TopoHighlightedElementType.SplitLine));
            SelectedElementsStringType = GetSelectionTypeString(anyPointsSelected, anyCreasesSelected);
        }

        /// <summary>
        /// Examples: points only give "Point", split lines only give "Split Line", and both give
        /// "Element". With nothing highlighted, neither flag is set and the result is "Point".
        /// </summary>
        private string GetSelectionTypeString(bool anyPointsSelected, bool anyCreasesSelected)
        {
            if (anyCreasesSelected && anyPointsSelected)
            {
                return ElementsString;
            }

            if (anyCreasesSelected)
            {
                return SplitLinesString;
            }

            return PointsString;
        }

        public void SetIsSplitLineInterpolateVisible(bool isAvailable)
        {
            // The SplitLinesInterpolateVisibility setter also flips the filter button, so this
            // call sets both visibilities.
            SplitLinesInterpolateVisibility = isAvailable ? Visibility.Visible : Visibility.Hidden;
        }

        public Visibility SplitLinesInterpolateVisibility
        {
            get => _splitLinesInterpolateVisibility;
            set
            {
                _splitLinesInterpolateVisibility = value;
                // Writes the filter field directly and raises both notifications, so the
                // interpolate and filter buttons always show opposite states. Any value other than
                // Visible, Collapsed included, makes the filter button Visible.
                _filterButtonVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
                OnPropertyChanged(nameof(SplitLinesInterpolateVisibility));
                OnPropertyChanged(nameof(FilterButtonVisibility));
            }
        }

        public Visibility FilterButtonVisibility
        {
            get => _filterButtonVisibility;
            set
            {
                _filterButtonVisibility = value;
                // Mirror of the SplitLinesInterpolateVisibility setter: setting Hidden here makes
                // the interpolate button Visible, and both properties are notified.
                _splitLinesInterpolateVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
                OnPropertyChanged(nameof(FilterButtonVisibility));
                OnPropertyChanged(nameof(SplitLinesInterpolateVisibility));
            }
        }
    }
}
