/*
 * Backs a WPF selection window for railing types. It lists suitable railing types from the active
 * Revit document and tracks the chosen type and a height offset, mirroring the option, chain and
 * offset values into the shared CurrentState. Each command, and the Option setter, first records a
 * reason in CurrentState.EscSender and then calls PressKey.Esc(), so code reading that state can
 * tell which action produced the key press. Apply is enabled only when something is selected and a
 * type is chosen, and this is recomputed whenever either input changes. ResetRailingTypes reloads
 * the type list and keeps the earlier choice where it still exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.PressKeyNS;
using PasteCurb.Common.RailingTypeManagerNS;
using PasteCurb.Common.WpfItems;

namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel
{
    public class SelectWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Document unit settings, read once in the constructor; their length format options drive
        /// both the parsing of HeightOffset and its validity check.
        /// </summary>
        private readonly Units _units;
        private Document _doc;
        private EventHandler _requestClose;
        private PropertyChangedEventHandler _propertyChanged;
        private RelayCommand<ICloseable> _closeWindowCommand;
        private RelayCommand<ICloseable> _applyWindowCommand;
        private RelayCommand<ICloseable> _showSelectProfileWindowCommand;
        private List<ElementType> _railingTypeList;
        private ElementType _selectedType;
        private Option _option;
        private string _label;
        private string _optionOne;
        private string _optionTwo;
        private Visibility _relativeElevationVisibility;
        private Visibility _railingTypeVisibility;
        private string _heightOffset;
        private SolidColorBrush _textBoxColorBrush;
        private bool _isChain;
        private bool _isBoundActive;
        private bool _isApplyActive;
        private bool _isSomethingSelected;


        /// <summary>
        /// Order matters here. InitOptions fills the list and selection before Option is assigned,
        /// and the Option setter marks EscSender as Radiobutton and sends Esc, so the
        /// EscSender.User assignment must follow it to leave User in place once construction ends.
        /// IsSomethingSelected is set last, which also computes IsApplyActive from the initial
        /// SelectedType.
        /// </summary>
        public SelectWindowViewModel(UIApplication uiapp, ViewInitialOptions options)
        {
            _doc = uiapp.ActiveUIDocument.Document;
            _units = _doc.GetUnits();
            InitOptions(options);
            Option = options.Option;
            IsChain = options.IsBound;
            IsBoundActive = options.IsBoundActive;
            CurrentState.EscSender = EscSender.User;
            CloseWindowCommand = new RelayCommand<ICloseable>(CloseAction);
            ApplyWindowCommand = new RelayCommand<ICloseable>(ApplyAction);
            ShowSelectProfileWindowCommand = new RelayCommand<ICloseable>(ShowSelectTypeAction);
            IsSomethingSelected = false;
        }

        public event EventHandler OnRequestClose
        {
            add => _requestClose += value;
            remove => _requestClose -= value;
        }

        public void CloseView()
        {
            _requestClose(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public RelayCommand<ICloseable> CloseWindowCommand
        {
            get => _closeWindowCommand;
            private set => _closeWindowCommand = value;
        }

        public RelayCommand<ICloseable> ApplyWindowCommand
        {
            get => _applyWindowCommand;
            private set => _applyWindowCommand = value;
        }

        public RelayCommand<ICloseable> ShowSelectProfileWindowCommand
        {
            get => _showSelectProfileWindowCommand;
            private set => _showSelectProfileWindowCommand = value;
        }

        public List<ElementType> RailingTypeList
        {
            get => _railingTypeList;
            set
            {
                _railingTypeList = value;
                OnPropertyChanged(nameof(RailingTypeList));
            }
        }

        /// <summary>
        /// Changing the type re-evaluates IsApplyActive; for example, setting null disables Apply
        /// even when something is selected.
        /// </summary>
        public ElementType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                OnPropertyChanged(nameof(SelectedType));
                IsApplyActive = SelectionOptionChecked();
            }
        }

        /// <summary>
        /// The setter does more than notify: it writes CurrentState.Option, marks the Esc source as
        /// Radiobutton and sends Esc, so every assignment triggers a key press, including the one
        /// in the constructor.
        /// </summary>
        public Option Option
        {
            get => _option;
            set
            {
                _option = value;
                CurrentState.Option = value;
                CurrentState.EscSender = EscSender.Radiobutton;
                PressKey.Esc();
                OnPropertyChanged(nameof(Option));
            }
        }

        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        public string OptionOne
        {
            get => _optionOne;
            set
            {
                _optionOne = value;
                OnPropertyChanged(nameof(OptionOne));
            }
        }

        public string OptionTwo
        {
            get => _optionTwo;
            set
            {
                _optionTwo = value;
                OnPropertyChanged(nameof(OptionTwo));
            }
        }

        public Visibility RelativeElevationVisibility
        {
            get => _relativeElevationVisibility;
            set
            {
                _relativeElevationVisibility = value;
                OnPropertyChanged(nameof(RelativeElevationVisibility));
            }
        }

        public Visibility RailingTypeVisibility
        {
            get => _railingTypeVisibility;
            set
            {
                _railingTypeVisibility = value;
                OnPropertyChanged(nameof(RailingTypeVisibility));
            }
        }

        /// <summary>
        /// Stores the raw text, pushes its parsed length into CurrentState.HeightOffset and
        /// recolours the text box. Blank or unparsable text yields 0.0 in CurrentState: "abc" gives
        /// 0.0 and a PaleVioletRed brush, while "" gives 0.0 and Azure.
        /// </summary>
        public string HeightOffset
        {
            get => _heightOffset;
            set
            {
                _heightOffset = value;
                CurrentState.HeightOffset = DoubleValue(HeightOffset);
                CheckHeightOffset(_heightOffset);
                OnPropertyChanged(nameof(HeightOffset));
            }
        }

        /// <summary>
        /// The notified name is the property, so bindings to TextBoxColorBrush refresh from this
        /// event.
        /// </summary>
        public SolidColorBrush TextBoxColorBrush
        {
            get => _textBoxColorBrush;
            set
            {
                _textBoxColorBrush = value;
                OnPropertyChanged(nameof(TextBoxColorBrush));
            }
        }

        public bool IsChain
        {
            get => _isChain;
            set
            {
                _isChain = value;
                CurrentState.IsChain = value;
                OnPropertyChanged(nameof(IsChain));
            }
        }

        public bool IsBoundActive
        {
            get => _isBoundActive;
            set
            {
                _isBoundActive = value;
                OnPropertyChanged(nameof(IsBoundActive));
            }
        }

        public bool IsApplyActive
        {
            get => _isApplyActive;
            set
            {
                _isApplyActive = value;
                OnPropertyChanged(nameof(IsApplyActive));
            }
        }

        /// <summary>
        /// The setter's observable effect is recomputing IsApplyActive, which raises its own
        /// notification.
        /// </summary>
        public bool IsSomethingSelected
        {
            get => _isSomethingSelected;
            set
            {
                _isSomethingSelected = value;
                IsApplyActive = SelectionOptionChecked();
            }
        }

        /// <summary>
        /// Both must hold: something selected with SelectedType null gives false, which keeps Apply
        /// disabled.
        /// </summary>
        private bool SelectionOptionChecked()
        {
            return IsSomethingSelected && SelectedType != null;
        }

        /// <summary>
        /// Blank text counts as valid (Azure) because DoubleValue maps it to 0.0. Other text is
        /// parsed with the same FormatOptions setup DoubleValue uses, so the colour and the stored
        /// value agree on what parses.
        /// </summary>
        private void CheckHeightOffset(string heightOffset)
        {
            if (string.IsNullOrWhiteSpace(heightOffset))
            {
                TextBoxColorBrush = Brushes.Azure;
                return;
            }

            var formatOptions1 = _units.GetFormatOptions(SpecTypeId.Length);
            var options = new ValueParsingOptions();
            // The fresh FormatOptions takes only the unit and accuracy from the document settings;
            // its other format settings keep their defaults.
            var formatOptions2 = new FormatOptions(formatOptions1.GetUnitTypeId());
            formatOptions2.Accuracy = formatOptions1.Accuracy;
            options.SetFormatOptions(formatOptions2);

            var result = UnitFormatUtils.TryParse(_units,SpecTypeId.Length, heightOffset, options, out _);
                       
            TextBoxColorBrush = result ? Brushes.Azure : Brushes.PaleVioletRed;
        }

        /// <summary>
        /// Selects the type whose Id equals options.RailingTypeId, else the first listed type; with
        /// an empty list SelectedType stays null and Apply stays disabled.
        /// </summary>
        private void InitOptions(ViewInitialOptions options)
        {
            RailingTypeList = GetRailingTypes();
            if (RailingTypeList.Any())
            {
                SelectedType = RailingTypeList.FirstOrDefault(e => e.Id == options.RailingTypeId) ?? RailingTypeList.First();
            }
        }

        /// <summary>
        /// Collects railing element types in the document and keeps those that
        /// RailingTypeManager.IsSuitableType accepts; the result is materialized so it can be
        /// enumerated repeatedly.
        /// </summary>
        private List<ElementType> GetRailingTypes()
        {
            return new FilteredElementCollector(_doc)
                .WhereElementIsElementType()
                .OfClass(typeof(RailingType))
                .Cast<RailingType>()
                .Where(RailingTypeManager.IsSuitableType)
                .Cast<ElementType>().ToList();
        }

        /// <summary>
        /// Returns the parsed length in Revit's internal units, or 0.0 for blank or unparsable
        /// text, so callers cannot tell a failed parse from a zero offset.
        /// </summary>
        private double DoubleValue(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return 0.0;
            }

            var formatOptions1 = _units.GetFormatOptions(SpecTypeId.Length);
            var options = new ValueParsingOptions();
            var formatOptions2 = new FormatOptions(formatOptions1.GetUnitTypeId());
            formatOptions2.Accuracy = formatOptions1.Accuracy;
            options.SetFormatOptions(formatOptions2);
            
            return !UnitFormatUtils.TryParse(_units, SpecTypeId.Length, str, options, out var result) ? 0.0 : result;
        }

        /// <summary>
        /// A null argument does nothing. Unlike CloseAction, this leaves the window open and only
        /// marks Apply as the Esc source before sending Esc.
        /// </summary>
        private void ApplyAction(ICloseable obj)
        {
            if (obj == null)
            {
                return;
            }

            CurrentState.EscSender = EscSender.Apply;
            PressKey.Esc();
        }

        /// <summary>
        /// Closes the window first, then marks the Esc source as Cancel and sends Esc.
        /// </summary>
        private void CloseAction(ICloseable obj)
        {
            if (obj == null)
            {
                return;
            }

            obj.Close();
            CurrentState.EscSender = EscSender.Cancel;
            PressKey.Esc();
        }

        /// <summary>
        /// Ignores its argument, so it acts even when the command parameter is null.
        /// </summary>
        private void ShowSelectTypeAction(ICloseable obj)
        {
            CurrentState.EscSender = EscSender.ShowCurbWindow;
            PressKey.Esc();
        }

        /// <summary>
        /// Captures the selected Id and the old list's Ids before the list is replaced. Assigning
        /// an empty list first raises a notification with no items before the reloaded list is set.
        /// </summary>
        public void ResetRailingTypes()
        {
            var elementId = SelectedType?.Id;
            var elementIds = RailingTypeList.Select(e => e.Id).ToList();
            RailingTypeList = new List<ElementType>();
            RailingTypeList = GetRailingTypes();

            // Any previously listed type that still exists wins, preferring the one that was
            // selected, else the first in new list order.
            var matchedrailingTypes = RailingTypeList.Where(e => elementIds.Contains(e.Id)).ToList();

            if (matchedrailingTypes.Any())
            {
                SelectedType = matchedrailingTypes.FirstOrDefault(e => e.Id.Equals(elementId)) ?? matchedrailingTypes.First();
                return;
            }

            // When no earlier type survives and no valid type was selected, the selection is left
            // unchanged.
            if (elementId == null || elementId.Equals(ElementId.InvalidElementId))
            {
                return;
            }                
            
            // Otherwise prefers the type with the previously selected Id, then the new list's
            // first entry, or null when the list is empty.
            SelectedType = RailingTypeList.FirstOrDefault(e=>e.Id == elementId) ?? RailingTypeList.FirstOrDefault();
        }
    }
}
