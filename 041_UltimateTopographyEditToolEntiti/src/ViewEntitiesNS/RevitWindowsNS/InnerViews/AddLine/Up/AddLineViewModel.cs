/*
 * Backs the add-line panel. The user picks how a curve is split into points, either a segment
 * count or a maximum segment length, and types the value into one text box. The view model checks
 * that value, colours the box, and turns the add button on or off. Commands and some setters talk
 * to the host code the same way: they write a PostAction into IoCContainer.CurrentState and call
 * IoCContainer.PressKey.Esc(). GetSettings and GetTesselationSettings read the current choices
 * back out for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddLine;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up
{
    /// <summary>
    /// Uses INotifyPropertyChanged so that bound controls refresh. Several setters also recompute
    /// other bound properties, so setting one property can raise change events for others.
    /// </summary>
    internal class AddLineViewModel : INotifyPropertyChanged
    {
        #region Fields

        private IList<AddLinesComboBoxItem> _comboBoxItems;
        private AddLinesComboBoxItem _selectedComboBoxItem;
        /// <summary>
        /// Two separate backing strings hold the count text and the distance text. Switching the
        /// combo box option therefore keeps what was typed for each option.
        /// </summary>
        private string _segmentCountValue;
        private string _distanceBetweenPointsValue;
        private SolidColorBrush _textBoxBrush;
        private int _numberOfLines;
        private int _numberOfPoints;
        private AddLinesMainMode _mainMode;
        private bool _isCustomSettingsActive;
        private bool _isAddLinesActive;
        private AddLineSelectionCadMode _cadSelectionMode;
        private string _cadFileName;
        private bool _insertAsSplitLines;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default. No combo box item is selected, so any member that
        /// reads SelectedComboBoxItem.Option needs an item to be set first.
        /// </summary>
        public AddLineViewModel() 
        {
        }

        public AddLineViewModel(AddLineInitialSettings initialSettings)
        {
            // The two strings must be filled before SelectedComboBoxItem is assigned, because that
            // setter reads them back through GetCountDistValue.
            SetIniCountDistValue(initialSettings);

            // The items must exist before the selection is made, since SetSelectedComboBoxItem
            // searches ComboBoxItems.
            ComboBoxItems = InitComboBoxItems();
            SelectedComboBoxItem = SetSelectedComboBoxItem(initialSettings);

            // Each of these setters recalculates IsAddLinesActive. Once both counts are 1, the
            // button depends only on the mode and on whether the text is valid.
            NumberOfPoints = 1;
            NumberOfLines = 1;

            // The MainMode setter also sets IsCustomSettingsActive and IsAddLinesActive, and
            // writes ModeCanceled into the shared state.
            MainMode = initialSettings.Mode;

            CadSelectionMode = AddLineSelectionCadMode.NoSelectedCad;
        }

        #endregion

        #region Public Methods

        public IList<AddLinesComboBoxItem> ComboBoxItems
        {
            get
            {
                return _comboBoxItems;
            }
            set
            {
                _comboBoxItems = value;
                OnPropertyChanged(nameof(ComboBoxItems));
            }
        }

        public AddLinesComboBoxItem SelectedComboBoxItem
        {
            get
            {
                return _selectedComboBoxItem;
            }
            set
            {
                _selectedComboBoxItem = value;
                // Sends the stored text for the newly chosen option back through the
                // CountDistStringValue setter. That re-checks the text, recolours the box and
                // updates the button. For example, switching to MaxSegmentLength checks the saved
                // distance text, not the count text.
                CountDistStringValue = GetCountDistValue();
                OnPropertyChanged(nameof(SelectedComboBoxItem));
                // Any selection change sets PostAction to ModeCanceled and calls Esc, which asks
                // the host to restart the current mode.
                IoCContainer.PressKey.Esc();
                IoCContainer.CurrentState.PostAction = PostAction.ModeCanceled;
            }
        }

        public string CountDistStringValue
        {
            get
            {
                // Always returns the backing string for the option that is currently selected, so
                // the box shows different text for each option.
                return GetCountDistValue();
            }
            set
            {
                // Stores the text in the field for the current option first, so that
                // IsTextBoxValueValid below checks the new value.
                SetCountDistValue(value);
                var isTextBoxValueValid = IsTextBoxValueValid();

                TextBoxBrush = isTextBoxValueValid
                    ? ViewColors.ValidBrush
                    : ViewColors.InvalidBrush;

                // The button state is recomputed here because text validity is one of its inputs
                // in CustomSettings mode.
                IsAddLinesActive = CheckIsAddLinesButtonActive();
                OnPropertyChanged(nameof(CountDistStringValue));
            }
        }

        public SolidColorBrush TextBoxBrush
        {
            get
            {
                return _textBoxBrush;
            }
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged(nameof(TextBoxBrush));
            }
        }

        public int NumberOfLines
        {
            get
            {
                return _numberOfLines;
            }
            set
            {
                _numberOfLines = value;
                IsAddLinesActive = CheckIsAddLinesButtonActive();
                OnPropertyChanged(nameof(NumberOfLines));
            }
        }

        public int NumberOfPoints
        {
            get
            {
                return _numberOfPoints;
            }
            set
            {
                _numberOfPoints = value;
                OnPropertyChanged(nameof(NumberOfPoints));
                IsAddLinesActive = CheckIsAddLinesButtonActive();
            }
        }

        public AddLinesMainMode MainMode
        {
            get
            {
                return _mainMode;
            }
            set
            {
                _mainMode = value;
                OnPropertyChanged(nameof(MainMode));
                // The custom-settings controls are enabled only when the mode is CustomSettings.
                IsCustomSettingsActive = _mainMode.Equals(AddLinesMainMode.CustomSettings);
                IsAddLinesActive = CheckIsAddLinesButtonActive();
                IoCContainer.PressKey.Esc();
                IoCContainer.CurrentState.PostAction = PostAction.ModeCanceled;
            }
        }

        public bool IsCustomSettingsActive
        {
            get
            {
                return _isCustomSettingsActive;
            }
            set
            {
                _isCustomSettingsActive = value;
                OnPropertyChanged(nameof(IsCustomSettingsActive));
            }
        }

        public bool IsAddLinesActive
        {
            get
            {
                return _isAddLinesActive;
            }
            set
            {
                _isAddLinesActive = value;
                OnPropertyChanged(nameof(IsAddLinesActive));
            }
        }

        /// <summary>
        /// Parses both the count and the distance whatever option is selected, and an unparsable
        /// value becomes 0. The validity flag passed in reflects only the text of the selected
        /// option.
        /// </summary>
        public AddLinesTesselationSettings GetTesselationSettings()
        {
            var option = GetTessellationOption();
            var distValue = GetDistValue();
            var segmentsValue = GetNumberOfSegments();
            return new AddLinesTesselationSettings(option, distValue, segmentsValue, IsTextBoxValueValid());
        }

        /// <summary>
        /// Each read of a command property creates a new RelayCommand around the same private
        /// handler.
        /// </summary>
        public RelayCommand UndoCommand => new RelayCommand(Undo);

        public RelayCommand InsertCommand => new RelayCommand(Insert);

        public RelayCommand RecalculatePointsCommand => new RelayCommand(RecalculatePoints);

        public RelayCommand SelectCadCommand => new RelayCommand(SelectCad);

        public RelayCommand ResetCadCommand => new RelayCommand(ResetCad);

        public RelayCommand ShowLayersCommand => new RelayCommand(ShowLayers);

        /// <summary>
        /// Builds the settings from the same tessellation result. With InsertAsSplitLines set, the
        /// option stored is CiviLDesignClassic, not the combo box selection.
        /// </summary>
        public AddLineInitialSettings GetSettings()
        {
            var tesselationSettings = GetTesselationSettings();
            return new AddLineInitialSettings(
                MainMode,
                tesselationSettings.Option,
                tesselationSettings.Count,
                tesselationSettings.Distance);
        }

        public AddLineSelectionCadMode CadSelectionMode
        {
            get
            {
                return _cadSelectionMode;
            }
            set
            {
                _cadSelectionMode = value;
                OnPropertyChanged(nameof(CadSelectionMode));
            }
        }

        public string CadFileName
        {
            get
            {
                return _cadFileName;
            }
            set
            {
                _cadFileName = value;
                OnPropertyChanged(nameof(CadFileName));
            }
        }

        public bool InsertAsSplitLines
        {
            get
            {
                return _insertAsSplitLines;
            }
            set
            {
                _insertAsSplitLines = value;
                OnPropertyChanged(nameof(InsertAsSplitLines));
                // In CreateOnly mode, changing this flag only raises the change event. In every
                // other mode it also cancels the current mode through PostAction and Esc.
                var mode = MainMode;
                if (mode.Equals(AddLinesMainMode.CreateOnly))
                {
                    return;
                }
                IoCContainer.CurrentState.PostAction = PostAction.ModeCanceled;
                IoCContainer.PressKey.Esc();
            }
        }

        #endregion

        #region Event and Event Invokers

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Methods

        private void SetIniCountDistValue(AddLineInitialSettings addLineInitialSettings)
        {
            _segmentCountValue = addLineInitialSettings.SegmentsCountValue.ToString();
            // The distance is turned into display text by UnitsConverter as a Length. The count
            // uses plain ToString.
            _distanceBetweenPointsValue = IoCContainer.UnitsConverter.Format(addLineInitialSettings.DistanceBetweenPoints, InternalUnitType.Length);
        }

        private string GetCountDistValue()
        {
            var tessCurveOption = SelectedComboBoxItem.Option;
            switch (tessCurveOption)
            {
                case AddLinesTesCurveOption.CountSegments:
                    return _segmentCountValue;
                case AddLinesTesCurveOption.MaxSegmentLength:
                    return _distanceBetweenPointsValue;
                default:
                    // Only CountSegments and MaxSegmentLength have a text value. Any other option
                    // throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetCountDistValue(string value)
        {
            var tessCurveOption = SelectedComboBoxItem.Option;
            switch (tessCurveOption)
            {
                case AddLinesTesCurveOption.CountSegments:
                    _segmentCountValue = value;
                    break;
                case AddLinesTesCurveOption.MaxSegmentLength:
                    _distanceBetweenPointsValue = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private AddLinesComboBoxItem SetSelectedComboBoxItem(AddLineInitialSettings initialSettings)
        {
            // Falls back to the first item when no item matches the saved option. The result is
            // null only if the list is empty.
            var comboBoxItem = ComboBoxItems
                .FirstOrDefault(x => x.Option.Equals(initialSettings.TesCurveOptions));

            comboBoxItem ??= ComboBoxItems
                .FirstOrDefault();

            return comboBoxItem;
        }

        private IList<AddLinesComboBoxItem> InitComboBoxItems()
        {
            // Wraps every enum value in an item and keeps only the items whose IsForComboBox is
            // true.
            return Enum.GetValues(typeof(AddLinesTesCurveOption))
                .Cast<AddLinesTesCurveOption>()
                .Select(s => new AddLinesComboBoxItem(s))
                .Where(x => x.IsForComboBox)
                .ToList();
        }

        private bool CheckIsAddLinesButtonActive()
        {
            // Text validity blocks the button only in CustomSettings mode. In other modes, only
            // the two counts matter.
            if (MainMode.Equals(AddLinesMainMode.CustomSettings) && !IsTextBoxValueValid())
            {
                return false;
            }

            // Both counts must be positive. For example, NumberOfPoints 0 turns the button off
            // even when the text is valid.
            return NumberOfLines > 0 && NumberOfPoints > 0;
        }

        private bool IsTextBoxValueValid()
        {
            var tessCurveOption = SelectedComboBoxItem.Option;
            switch (tessCurveOption)
            {
                case AddLinesTesCurveOption.CountSegments:
                    return CheckDivideIntoSegmentsValue();
                case AddLinesTesCurveOption.MaxSegmentLength:
                    return CheckDistanceBetweenPointsValue();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Parses the displayed text as an invariant-culture integer. "12" passes, while "0", "-3"
        /// and "1.5" fail.
        /// </summary>
        private bool CheckDivideIntoSegmentsValue()
        {
            if (!int.TryParse(
                    CountDistStringValue,
                    NumberStyles.Integer,
                    CultureInfo.InvariantCulture,
                    out var dividingSegmentsValue))
            {
                return false;
            }

            return dividingSegmentsValue > 0;
        }

        private bool CheckDistanceBetweenPointsValue()
        {
            // The distance text is parsed by UnitsConverter as a Length. It must parse and come
            // out strictly greater than zero.
            if (!IoCContainer.UnitsConverter.Parse(CountDistStringValue, InternalUnitType.Length, out var distBetweenPointsValue))
            {
                return false;
            }

            return distBetweenPointsValue > 0;
        }

        private AddLinesTesCurveOption GetTessellationOption()
        {
            // Split-line insertion always uses CiviLDesignClassic, whatever the mode or combo box
            // selection.
            if (InsertAsSplitLines)
            {
                return AddLinesTesCurveOption.CiviLDesignClassic;
            }

            // Outside CustomSettings mode, the combo box selection is ignored.
            return MainMode.Equals(AddLinesMainMode.CustomSettings)
                ? SelectedComboBoxItem.Option
                : AddLinesTesCurveOption.CiviLDesignClassic;
        }

        private int GetNumberOfSegments()
        {
            // Reads the count field directly, not the displayed text, so it works whichever option
            // is showing. Text that does not parse gives 0.
            if (!int.TryParse(_segmentCountValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var dividingSegmentsValue))
            {
                return 0;
            }

            return dividingSegmentsValue;
        }

        private double GetDistValue()
        {
            // Returns 0 when the stored distance text cannot be parsed as a Length.
            if (!IoCContainer.UnitsConverter.Parse(_distanceBetweenPointsValue, InternalUnitType.Length, out var distBetweenPointsValue))
            {
                return 0;
            }

            return distBetweenPointsValue;
        }

        /// <summary>
        /// Like the other command handlers, this one only records a PostAction and calls Esc. The
        /// host reads that PostAction to decide what to do next.
        /// </summary>
        private void ShowLayers(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.ShowLayersForSIngleCADSelection;
            IoCContainer.PressKey.Esc();
        }

        private void ResetCad(object obj)
        {
            // Requests RequestedCad for the reset.
            IoCContainer.CurrentState.PostAction = PostAction.RequestedCad;
            IoCContainer.PressKey.Esc();
        }

        private void SelectCad(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.SelectCad;
            IoCContainer.PressKey.Esc();
        }

        private void RecalculatePoints(object obj)
        {
            // Does nothing while the current text is invalid, so an invalid value never triggers a
            // recalculation.
            if (!IsTextBoxValueValid())
            {
                return;
            }
            IoCContainer.CurrentState.PostAction = PostAction.ModeCanceled;
            IoCContainer.PressKey.Esc();
        }

        private void Undo(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.UndoRequest;
            IoCContainer.PressKey.Esc();
        }

        private void Insert(object obj)
        {
            // Insert is ignored while the shared SelectionMode is NotActive. Otherwise it asks for
            // a selection.
            if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.NotActive))
            {
                return;
            }
            IoCContainer.CurrentState.PostAction = PostAction.SelectionRequest;
            IoCContainer.PressKey.Esc();
        }

        #endregion
    }
}
