/*
 * Backs the upper panel of a point-selection window. It lets the user type a point elevation
 * relative to a chosen reference level, and keeps that value both as display text and as an
 * absolute number measured from the internal origin. The constructor's order matters: the
 * reference-level list must be built before the internal-origin elevation and the default
 * selection are read from it. It also validates an "added elevation" text and tracks four tool
 * toggle states. Each command stores a PostAction in the shared IoCContainer.CurrentState and then
 * simulates an Esc key press. The visibilities of the Interpolate and Filter buttons are kept
 * mutually exclusive.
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
using UltimateTopographyEditTool.Achritecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up
{
    class PointSelectionUpperViewModel: INotifyPropertyChanged
    {
        #region Constructor
        public PointSelectionUpperViewModel(Document document, PointsSelectionInitialSettings initialSettings)
        {
            Document = document;
            // The saved added-elevation value is formatted back to text, so the setter below also
            // sets the validity flag and the text brush.
            AddedElevation = IoCContainer.UnitsConverter.Format(initialSettings.AddElevationValue, InternalUnitType.Length);
            // The multiple-selection indicator starts out Hidden.
            SetMultipleVisibility(false);
            ElevationTypeElements = CollectElevationTypeElements();
            // This must run after ElevationTypeElements is assigned because it reads from that
            // list; the readonly field can only be set here.
            _internalOriginElevation = GetInternalOriginElevation();
            // The setter calls RecalculateStringValue, which does nothing yet because
            // _pointsElevationDoubleValue is still null.
            SelectedElevationTypeElement = GetSelectedElevationType(initialSettings);
            SelectedElementsStringType = "Element";
        }

        private double GetInternalOriginElevation()
        {
            // Returns 0 when the list holds no InternalOrigin entry, so elevations then shift only
            // by the selected BaseElevation.
            return ElevationTypeElements.Cast<ElevationTypeElement>()
                                        .FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin))?.BaseElevation ?? default(double);
        }

        private ElevationTypeElement GetSelectedElevationType(PointsSelectionInitialSettings initialSettings)
        {
            // Prefers a valid entry matching the saved ElevationType, then falls back to the first
            // valid entry, and returns null when no entry is valid.
            return ElevationTypeElements.Cast<ElevationTypeElement>().Where(x => x.IsValid)
                                        .FirstOrDefault(x => x.ElevationType.Equals(initialSettings.ElevationType))
                   ??
                   ElevationTypeElements.Cast<ElevationTypeElement>().FirstOrDefault(x => x.IsValid);
        }

        private ListCollectionView CollectElevationTypeElements()
        {
            var typeElementsManager = IoCContainer.ResolveMain<IElevationTypeElementsManager>();
            var elements = typeElementsManager.GetElements();
            // TopographySurface entries are excluded, so they can never be chosen as a reference
            // level.
            var collectionView =
                new ListCollectionView(elements.Where(x => x.ElevationType.Equals(ElevationType.TopographySurface) == false).ToList());
            var groupDescriptions = collectionView.GroupDescriptions;
            // Grouping by FriendlyTypeName makes the bound view show the entries under headings
            // per type name.
            groupDescriptions?.Add(new PropertyGroupDescription(nameof(ElevationTypeElement.FriendlyTypeName)));
            return collectionView;
        }
        #endregion

        #region Fields
        private const string ElementsString = "Element";
        private const string SplitLinesString = "Split Line";
        private const string PointsString = "Point";
        /// <summary>
        /// Shown instead of a number when SetPointElevation receives null.
        /// </summary>
        private const string TextForVariousElevations = "<Varies>";
        private Document _document;
        private string _pointElevation;
        private SolidColorBrush _textBoxBrush;
        private ListCollectionView _elevationTypeElements;
        private ElevationTypeElement _selectedElevationTypeElement;
        private string _numberOfPoints;
        private string _addedElevation;
        private bool _isAddedElevationValueValid = true;
        private SolidColorBrush _textBoxBrushAddedElevation;
        private bool _isAlignButtonPushed;
        private bool _isMoveButtonPushed;
        private bool _isCopyButtonPushed;
        private bool _isDeleteButtonPushed;
        private bool _isMultiple;
        private Visibility _isMultipleVisibility;
        /// <summary>
        /// The absolute elevation relative to the internal origin; null while the text is invalid
        /// or after SetPointElevation(null).
        /// </summary>
        private double? _pointsElevationDoubleValue;
        /// <summary>
        /// The BaseElevation of the InternalOrigin entry, or 0 when there is none; it is fixed for
        /// the view model's lifetime.
        /// </summary>
        private readonly double _internalOriginElevation;
        private string _selectedElementsStringType;
        private Visibility _splitLinesInterpolateVisibility;
        private Visibility _filterButtonVisibility;
        #endregion
        #region Events
        // ReSharper disable once InconsistentNaming
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Common
        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }
        public string PointElevation
        {
            get => _pointElevation;
            set
            {
                _pointElevation = value;
                // Blank text counts as valid here, so a cleared box keeps the valid brush.
                var isValueValid = CheckElevationValue(value);
                TextBoxBrush = isValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                // If parsing fails inside RecalculateAbsoluteValue, its early return leaves the
                // previous absolute value in place; GetElevation checks for blank text separately.
                if (!isValueValid)
                    _pointsElevationDoubleValue = default(double?);
                else
                    RecalculateAbsoluteValue();
                OnPropertyChanged();
            }
        }
        private void RecalculateAbsoluteValue()
        {
            // Converts relative text to an absolute value: text 2 with BaseElevation 50 and
            // internal origin 5 gives 2 + 50 - 5 = 47.
            if (!IoCContainer.ResolveMain<IUnitsConverter>().Parse(PointElevation, InternalUnitType.Length, out var dim)) return;
            _pointsElevationDoubleValue = dim + SelectedElevationTypeElement.BaseElevation - _internalOriginElevation;
        }
        public SolidColorBrush TextBoxBrush
        {
            get => _textBoxBrush;
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Writes the backing field directly instead of going through the PointElevation setter.
        /// The setter would re-parse the text, and "&lt;Varies&gt;" would then turn the brush
        /// invalid and clear the value.
        /// </summary>
        public void SetPointElevation(double? value)
        {
            _pointsElevationDoubleValue = value;
            _pointElevation = GetStringValue(value);
            TextBoxBrush = ViewColors.ValidBrush;
            OnPropertyChanged(nameof(PointElevation));
        }
        private string GetStringValue(double? value)
        {
            // This is the inverse of RecalculateAbsoluteValue: 47 - 50 + 5 = 2 with the numbers
            // above.
            return value == null
                ? TextForVariousElevations
                : IoCContainer.ResolveMain<IUnitsConverter>().Format(value.Value - SelectedElevationTypeElement.BaseElevation + _internalOriginElevation, InternalUnitType.Length);
        }
        private bool CheckElevationValue(string text)
        {
            // Unlike CheckValue, empty or whitespace input is accepted here.
            if (string.IsNullOrWhiteSpace(text)) return true;
            return IoCContainer.UnitsConverter.Parse(text, InternalUnitType.Length, out _);
        }
        /// <summary>
        /// Returns null for blank or unparseable text and otherwise returns the cached absolute
        /// value, which is also null after SetPointElevation(null).
        /// </summary>
        public double? GetElevation()
        {
            if (string.IsNullOrWhiteSpace(PointElevation))
                return default(double?);
            if (!CheckElevationValue(PointElevation))
                return default(double?);
            return _pointsElevationDoubleValue;
        }
        #endregion
        #region ElevationTypes
        public ListCollectionView ElevationTypeElements
        {
            get => _elevationTypeElements;
            set
            {
                _elevationTypeElements = value;
                OnPropertyChanged();
            }
        }
        public ElevationTypeElement SelectedElevationTypeElement
        {
            get => _selectedElevationTypeElement;
            set
            {
                _selectedElevationTypeElement = value;
                OnPropertyChanged(); 
                // The absolute value is kept and only the text is rewritten, so the point stays at
                // the same height. For example, absolute 47 with a new BaseElevation of 60 and
                // origin 5 shows 47 - 60 + 5 = -8.
                RecalculateStringValue();
            }
        }
        private void RecalculateStringValue()
        {
            // When there is no absolute value, such as "<Varies>" or invalid text, the text is
            // left unchanged.
            if (_pointsElevationDoubleValue == null) return;
            var dim = _pointsElevationDoubleValue.Value - SelectedElevationTypeElement.BaseElevation + _internalOriginElevation;
            // This assignment goes through the PointElevation setter, so the absolute value is
            // re-parsed from the formatted text.
            PointElevation = IoCContainer.ResolveMain<IUnitsConverter>().Format(dim, InternalUnitType.Length);
        }
        #endregion
        #region Add Elevation
        public string NumberOfPoints
        {
            get => _numberOfPoints;
            set
            {
                _numberOfPoints = value;
                OnPropertyChanged();
            }
        }
        public string AddedElevation
        {
            get => _addedElevation;
            set
            {
                _addedElevation = value;
                // An empty value is invalid here, unlike PointElevation, because CheckValue
                // rejects blank text.
                IsAddedElevationValueValid = CheckValue(AddedElevation);
                TextBoxBrushAddedElevation = IsAddedElevationValueValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                OnPropertyChanged();
            }
        }
        public bool IsAddedElevationValueValid
        {
            get => _isAddedElevationValueValid;
            set
            {
                _isAddedElevationValueValid = value;
                OnPropertyChanged();
            }
        }
        public SolidColorBrush TextBoxBrushAddedElevation
        {
            get => _textBoxBrushAddedElevation;
            set
            {
                _textBoxBrushAddedElevation = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Each property read builds a new RelayCommand instance.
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
        /// Every handler below follows the same pattern and differs only in the PostAction it
        /// stores. It records the requested operation in the shared CurrentState and then simulates
        /// Esc, so the code that reads CurrentState.PostAction after the key press carries out the
        /// operation.
        /// </summary>
        private void Interpolate(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewInterpolate;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the filter action.
        /// </summary>
        private void Filter(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewFilter;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the align action.
        /// </summary>
        private void AlignPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewAlign;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the copy action.
        /// </summary>
        private void CopyPoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewCopy;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the move action.
        /// </summary>
        private void MovePoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewMove;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the delete action.
        /// </summary>
        private void DeletePoints(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewDelete;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the add-elevation action; the amount is read separately through
        /// GetAddedElevation.
        /// </summary>
        private void AddElevation(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewAddElevation;
            IoCContainer.PressKey.Esc();
        }

        /// <summary>
        /// Queues the set-elevation action; the target comes from GetElevation.
        /// </summary>
        private void SetElevation(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.TransformPointOpenViewSetElevation;
            IoCContainer.PressKey.Esc();
        }
        /// <summary>
        /// Returns null for blank or unparseable text; otherwise the text is parsed a second time
        /// to get the number.
        /// </summary>
        public double? GetAddedElevation()
        {
            if (!CheckValue(AddedElevation)) return default(double?); 
            IoCContainer.UnitsConverter.Parse(AddedElevation, InternalUnitType.Length, out var dbl);
            return dbl;
        }
        private bool CheckValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return false;
            return IoCContainer.UnitsConverter.Parse(text, InternalUnitType.Length, out _);
        }
        #endregion
        #region ButtonSwitching
        public bool IsAlignButtonPushed
        {
            get => _isAlignButtonPushed;
            set
            {
                _isAlignButtonPushed = value;
                OnPropertyChanged();
            }
        }

        public bool IsMoveButtonPushed
        {
            get => _isMoveButtonPushed;
            set
            {
                _isMoveButtonPushed = value;
                OnPropertyChanged();
            }
        }

        public bool IsCopyButtonPushed
        {
            get => _isCopyButtonPushed;
            set
            {
                _isCopyButtonPushed = value;
                OnPropertyChanged();
            }
        }

        public bool IsDeleteButtonPushed
        {
            get => _isDeleteButtonPushed;
            set
            {
                _isDeleteButtonPushed = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Clears only the four tool toggles that have pushed-state properties.
        /// </summary>
        public void UncheckAllToolIcons()
        {
            IsAlignButtonPushed = false;
            IsDeleteButtonPushed = false;
            IsMoveButtonPushed = false;
            IsCopyButtonPushed = false;
        }
        #endregion
        #region SelectedVisibility
        public bool IsMultiple
        {
            get => _isMultiple;
            set
            {
                _isMultiple = value;
                // The property name is passed explicitly here, which has the same effect as
                // CallerMemberName.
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
        /// <summary>
        /// Hidden, unlike Collapsed, keeps the element's layout space in WPF.
        /// </summary>
        public void SetMultipleVisibility(bool isVisible)
            => IsMultipleVisibility = isVisible ? Visibility.Visible : Visibility.Hidden;
        #endregion
        public PointsSelectionInitialSettings GetSettings()
        {
            // Unparseable or blank added-elevation text is saved as 0.
            double addedHeight = IoCContainer.UnitsConverter.Parse(AddedElevation, InternalUnitType.Length, out var adE) ? adE : default(double);
            // SelectedElevationTypeElement must be non-null here, since its ElevationType is read.
            return new PointsSelectionInitialSettings(SelectedElevationTypeElement.ElevationType, addedHeight);
        }
        public void SetSelectionTypeString()
        {
            // The selection label is derived from the kinds of the currently highlighted
            // topography elements.
            var list = IoCContainer.ResolveMain<IHighlightedTopoElementsManager>().GetHighlightedElements();
            var isAnyPoints = list.Any(x => x.Type.Equals(TopoHighlightedElementType.Point));
            var isAnyCreases = list.Any(x => x.Type.Equals(TopoHighlightedElementType.Crease));
            SelectedElementsStringType = GetSelectionTypeString(isAnyPoints, isAnyCreases);
        }
        private string GetSelectionTypeString(bool anyPointsSelected, bool anyCreasesSelected)
        {
            // Both points and creases give "Element", creases alone give "Split Line", and points
            // alone or an empty selection give "Point". Using non-short-circuit & gives the same
            // result as && here.
            if (anyCreasesSelected & anyPointsSelected) return ElementsString;
            if (anyCreasesSelected) return SplitLinesString;
            return PointsString;
        }
        public void SetIsSplitLineInterpolateVisible(bool isAvailable)
        {
            // Setting this also sets the Filter button to the opposite visibility through the
            // property setter.
            SplitLinesInterpolateVisibility = isAvailable ? Visibility.Visible : Visibility.Hidden;
        }

        public Visibility SplitLinesInterpolateVisibility
        {
            get => _splitLinesInterpolateVisibility;
            set
            {
                _splitLinesInterpolateVisibility = value;
                // The other field is written directly rather than through its property, which
                // avoids the two setters calling each other. Any non-Visible value, including
                // Collapsed, makes the other button Visible.
                _filterButtonVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
                OnPropertyChanged();
                // The paired property is notified manually because its field changed without its
                // setter running.
                OnPropertyChanged(nameof(FilterButtonVisibility));
            }
        }
        public Visibility FilterButtonVisibility
        {
            get => _filterButtonVisibility;
            set
            {
                _filterButtonVisibility = value;
                // This mirrors SplitLinesInterpolateVisibility, so at any time exactly one of the
                // two is Visible.
                _splitLinesInterpolateVisibility = value.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SplitLinesInterpolateVisibility));
            }
        }

    }

}
