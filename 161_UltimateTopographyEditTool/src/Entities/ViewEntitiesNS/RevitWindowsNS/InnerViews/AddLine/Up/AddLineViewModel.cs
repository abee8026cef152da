/*
 * Holds the state of an add-lines panel and turns user edits into requests for the host. A single
 * text box edits one of two stored strings, a segment count or a point distance, chosen by the
 * selected combo box option. Each edit revalidates that string, recolors the box and recomputes
 * whether adding lines is allowed, which also needs more than one line and more than one point.
 * Commands and several setters do no work of their own: they put a PostAction into
 * IoCContainer.CurrentState and send Esc. GetTesselationSettings and GetSettings read the current
 * choices back, using fallback numbers when a stored string does not parse.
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
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class AddLineViewModel : INotifyPropertyChanged
    {
        #region Data

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Leaves SelectedComboBoxItem null, so CountDistStringValue and the validators need an
        /// option set before they are used.
        /// </summary>
        public AddLineViewModel() { }

        public AddLineViewModel(AddLineInitialSettings initialSettings)
        {
            // Fills the backing strings directly rather than through CountDistStringValue, because
            // that setter switches on SelectedComboBoxItem, which is not chosen yet.
            SetIniCountDistValue(initialSettings);

            //public fields начало
            NumberOfPoints = 0;
            CadSelectionMode = AddLineSelectionCadMode.Standard;
            NumberOfLines = 0;
            // MainMode is set while NumberOfLines and NumberOfPoints are still 0, so
            // CheckIsAddLinesButtonActive returns false at its first test and never reaches
            // IsTextBoxValueValid, which would need the still-null SelectedComboBoxItem.
            MainMode = initialSettings.Mode;
            // The list must exist before the next line searches it.
            ComboBoxItems = InitComboBoxItems();
            // Assigned last so its setter can read the stored strings and run the first validation
            // and button check.
            SelectedComboBoxItem = SetSelectedComboBoxItem(initialSettings);
            //public fields конец
        }

        private void SetIniCountDistValue(AddLineInitialSettings addLineInitialSettings)
        {
            _segmentCountValue = addLineInitialSettings.SegmentsCountValue.ToString();
            // The distance is kept as the converter's formatted length text, so the same converter
            // parses it back in CheckDistanceBetweenPointsValue and GetDistValue.
            _distanceBetweenPointsValue = IoCContainer.UnitsConverter.Format(addLineInitialSettings.DistanceBetweenPoints, InternalUnitType.Length);
        }

        #endregion


        #region Public Fields

        #region ComboBoxItems

        private IList<AddLinesComboBoxItem> _comboBoxItems;

        public IList<AddLinesComboBoxItem> ComboBoxItems
        {
            get => _comboBoxItems;
            set
            {
                _comboBoxItems = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region SelectedComboBoxItem

        private AddLinesComboBoxItem _selectedComboBoxItem;

        public AddLinesComboBoxItem SelectedComboBoxItem
        {
            get => _selectedComboBoxItem;
            set
            {
                _selectedComboBoxItem = value;
                // Switching the option also requests a points recalculation through PostAction and
                // Esc.
                IoCContainer.CurrentState.PostAction = PostAction.SetPointsValueTextBox;
                IoCContainer.PressKey.Esc();
                // Writing the newly selected option's string back through CountDistStringValue
                // revalidates it, recolors the box and recomputes IsAddLinesActive. For example,
                // switching to DistanceBetweenPoints shows and checks _distanceBetweenPointsValue,
                // while the segment count string stays as it was.
                CountDistStringValue = GetCountDistValue();
                OnPropertyChanged();
            }
        }

        private AddLinesComboBoxItem SetSelectedComboBoxItem(AddLineInitialSettings initialSettings)
        {
            // Picks the item whose option matches the saved one. If none matches, it takes the
            // first item, or null when the list is empty.
            var result = ComboBoxItems.FirstOrDefault(x => x.Option.Equals(initialSettings.TesCurveOptions));

            if (result is null)
            {
                result = ComboBoxItems.FirstOrDefault();
            }

            return result;
        }

        private IList<AddLinesComboBoxItem> InitComboBoxItems()
        {
            // Builds one item per enum value in the order Enum.GetValues returns them, and keeps
            // only the items whose IsForComboBox is true.
            return Enum.GetValues(typeof(AddLinesTesCurveOption))
                .Cast<AddLinesTesCurveOption>()
                .Select(s => new AddLinesComboBoxItem(s))
                .Where(x => x.IsForComboBox)
                .ToList();
        }
        #endregion


        #region CountDistStringValue

        /// <summary>
        /// The two strings are kept apart across option switches; only the one that matches the
        /// selected option is shown and edited.
        /// </summary>
        private string _segmentCountValue;
        private string _distanceBetweenPointsValue;
        private SolidColorBrush _textBoxBrush;

        public string CountDistStringValue
        {
            // Has no field of its own: it reads whichever stored string the selected option points
            // to.
            get => GetCountDistValue();
            set
            {
                // The value is stored first because the validators read it back through the
                // getter.
                SetCountDistValue(value);
                var isCorrect = IsTextBoxValueValid();
                TextBoxBrush = isCorrect ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                IsAddLinesActive = CheckIsAddLinesButtonActive();
                OnPropertyChanged();
            }
        }

        private bool IsTextBoxValueValid()
        {
            // Only DivideIntoSegments and DistanceBetweenPoints have a text value; any other
            // option throws.
            switch (SelectedComboBoxItem.Option)
            {
                case AddLinesTesCurveOption.DivideIntoSegments:
                    return CheckDivideIntoSegmentsValue();
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    return CheckDistanceBetweenPointsValue();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool CheckDivideIntoSegmentsValue()
        {
            // The text is parsed as an integer in the current culture and must be at least 2. So
            // "1" or "abc" is invalid and "2" is valid.
            var parse = int.TryParse(CountDistStringValue, out var result);
            if (!parse) return false;
            return result > 1;
        }

        private bool CheckDistanceBetweenPointsValue()
        {
            var parse = IoCContainer.UnitsConverter.Parse(CountDistStringValue, InternalUnitType.Length, out var result);
            if (!parse) return false;
            // The parsed length must exceed 1e-9, which rejects zero and negative distances.
            return result > 1e-9;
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

        #endregion


        #region NumberOfLines

        private int _numberOfLines;

        public int NumberOfLines
        {
            get => _numberOfLines;
            set
            {
                _numberOfLines = value;
                IsAddLinesActive = CheckIsAddLinesButtonActive();
                OnPropertyChanged();
            }
        }
        #endregion


        #region PointsArrayCountV

        private int _numberOfPoints;

        public int NumberOfPoints
        {
            get => _numberOfPoints;
            set
            {
                _numberOfPoints = value;
                OnPropertyChanged();
                // Points count toward the button state just as lines do, so each change recomputes
                // it.
                IsAddLinesActive = CheckIsAddLinesButtonActive();
            }
        }

        #endregion


        #region MainMode

        private AddLinesMainMode _mainMode;

        public AddLinesMainMode MainMode
        {
            get => _mainMode;
            set
            {
                _mainMode = value;
                // Changing the mode requests a points recalculation before the change is
                // announced.
                IoCContainer.CurrentState.PostAction = PostAction.SetPointsValueTextBox;
                IoCContainer.PressKey.Esc();
                OnPropertyChanged();
                var mainMode = MainMode;
                // The custom settings controls are enabled only in CustomSettings mode.
                IsCustomSettingsActive = mainMode.Equals(AddLinesMainMode.CustomSettings);
                IsAddLinesActive = CheckIsAddLinesButtonActive();
            }
        }

        #endregion


        #region CustomSettingsActiveV

        private bool _isCustomSettingsActive;

        public bool IsCustomSettingsActive
        {
            get => _isCustomSettingsActive;
            set
            {
                _isCustomSettingsActive = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region VisibilityAddLinesButton

        private bool _isAddLinesActive;

        public bool IsAddLinesActive
        {
            get => _isAddLinesActive;
            set
            {
                _isAddLinesActive = value;
                OnPropertyChanged();
            }
        }

        private bool CheckIsAddLinesButtonActive()
        {
            // Adding needs at least two lines and at least two points. For example, NumberOfLines
            // = 1 disables the button whatever the text box holds.
            if (NumberOfLines <= 1) return false;
            if (NumberOfPoints <= 1) return false;

            // The text box value is only validated outside StandardOptions mode. In StandardOptions
            // mode, the value is not used and does not disable the add button.
            if (!MainMode.Equals(AddLinesMainMode.StandardOptions))
            {
                var isTextBoxValueValid = IsTextBoxValueValid();
                if (!isTextBoxValueValid)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion


        #region TesselationSettings

        public AddLinesTesselationSettings GetTesselationSettings()
        {
            // The validity flag is passed along with the count and distance, which may be
            // fallbacks when their strings do not parse. The validity check runs in every mode, so
            // an option must be selected.
            var option = GetTessellationOption();
            var dist = GetDistValue();
            var count = GetNumberOfSegments();
            return new AddLinesTesselationSettings(option, dist, count, IsTextBoxValueValid());
        }

        private AddLinesTesCurveOption GetTessellationOption()
        {
            // Split lines take precedence and use Standard. Otherwise the combo box choice applies
            // only outside StandardOptions mode.
            if (InsertAsSplitLines)
            {
                return AddLinesTesCurveOption.Standard;
            }
            if (!MainMode.Equals(AddLinesMainMode.StandardOptions))
            {
                return SelectedComboBoxItem.Option;
            }
            return AddLinesTesCurveOption.Standard;
        }
        #endregion


        #region RelayCommand

        /// <summary>
        /// Each get builds a new RelayCommand around its handler. Each handler only sets a
        /// PostAction and sends Esc, with Insert and RecalculatePoints adding a guard first.
        /// </summary>
        public RelayCommand UndoCommand
        {
            get
            {
                return new RelayCommand(Undo);
            }
        }

        public RelayCommand InsertCommand
        {
            get
            {
                return new RelayCommand(Insert);
            }
        }

        public RelayCommand RecalculatePointsCommand
        {
            get
            {
                return new RelayCommand(RecalculatePoints);
            }
        }

        public RelayCommand SelectCadCommand
        {
            get
            {
                return new RelayCommand(SelectCad);
            }
        }

        public RelayCommand ResetCadCommand
        {
            get
            {
                return new RelayCommand(ResetCad);
            }
        }

        public RelayCommand ShowLayersCommand
        {
            get
            {
                return new RelayCommand(ShowLayers);
            }
        }

        private void ShowLayers(object obj)
        {
            // Records the request in the shared CurrentState before Esc is sent.
            IoCContainer.CurrentState.PostAction = PostAction.OpenCadLayersWindow;
            IoCContainer.PressKey.Esc();
        }

        private void ResetCad(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.ResetCad;
            IoCContainer.PressKey.Esc();
        }

        private void SelectCad(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.SelectCad;
            IoCContainer.PressKey.Esc();
        }

        private void RecalculatePoints(object obj)
        {
            // Invalid text sends nothing, so no recalculation is requested with a bad value.
            if (!IsTextBoxValueValid()) return;
            IoCContainer.CurrentState.PostAction = PostAction.SetPointsValueTextBox;
            IoCContainer.PressKey.Esc();
        }

        private void Undo(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Undo;
            IoCContainer.PressKey.Esc();
        }

        private void Insert(object obj)
        {
            // While the selection mode is Select, insertion is not requested.
            var isNotCorrect = IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Select);
            if (isNotCorrect) return;
            IoCContainer.CurrentState.PostAction = PostAction.InsertAddLines;
            IoCContainer.PressKey.Esc();
        }
        #endregion


        #region Get initial settings

        public AddLineInitialSettings GetSettings()
        {
            var linesTesselationSettings = GetTesselationSettings();
            // Saves the resolved option, so with InsertAsSplitLines on, the stored option is
            // Standard rather than the combo box choice. Count and distance are the parsed values
            // or their fallbacks.
            return new AddLineInitialSettings(
                MainMode,
            linesTesselationSettings.Option,
            linesTesselationSettings.Count,
            linesTesselationSettings.Distance);
        }
        #endregion



        #region Cad

        #region CadSettaingsV

        private AddLineSelectionCadMode _cadSelectionMode;

        public AddLineSelectionCadMode CadSelectionMode
        {
            get => _cadSelectionMode;
            set
            {
                _cadSelectionMode = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region FileName

        private string _cadFileName;

        public string CadFileName
        {
            get => _cadFileName;
            set
            {
                _cadFileName = value;
                OnPropertyChanged();
            }
        }
        #endregion


        #region InsertAsSplitLines

        private bool _insertAsSplitLines;

        public bool InsertAsSplitLines
        {
            get => _insertAsSplitLines;
            set
            {
                _insertAsSplitLines = value;
                OnPropertyChanged();
                var mainMode = MainMode;
                // In StandardOptions mode the option is Standard whether or not split lines are
                // on, so toggling causes a recalculation request only in the other modes.
                if (!mainMode.Equals(AddLinesMainMode.StandardOptions))
                {
                    IoCContainer.CurrentState.PostAction = PostAction.SetPointsValueTextBox;
                    IoCContainer.PressKey.Esc();
                }
            }
        }
        #endregion
        #endregion

        #region Get tesselation fields


        private double GetDistValue()
        {
            var parse = IoCContainer.UnitsConverter.Parse(_distanceBetweenPointsValue, InternalUnitType.Length, out var result);
            // An unparsable distance string yields 10.
            if (!parse) return 10;
            return result;
        }

        private int GetNumberOfSegments()
        {
            // Parsed with the invariant culture and NumberStyles.Any, unlike the current-culture
            // check in CheckDivideIntoSegmentsValue; an unparsable string yields 11.
            var parse = int.TryParse(_segmentCountValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var result);
            if (!parse) return 11;
            return result;
        }

        private string GetCountDistValue()
        {
            // Must cover the same options as SetCountDistValue and IsTextBoxValueValid, so that
            // reads, writes and validation all target the same string.
            switch (SelectedComboBoxItem.Option)
            {
                case AddLinesTesCurveOption.DivideIntoSegments:
                    return _segmentCountValue;
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    return _distanceBetweenPointsValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetCountDistValue(string value)
        {
            // Writes only the string for the selected option; the other string keeps its last
            // value.
            switch (SelectedComboBoxItem.Option)
            {
                case AddLinesTesCurveOption.DivideIntoSegments:
                    _segmentCountValue = value;
                    break;
                case AddLinesTesCurveOption.DistanceBetweenPoints:
                    _distanceBetweenPointsValue = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #endregion
    }
}
