/*
 * Backs a WPF window in which the user picks a railing type, an option, a chain flag and a height
 * offset while a Revit selection runs. The settings are not handed back to a caller. The property
 * setters write them straight into the static CurrentState. Each user action is signalled by
 * setting CurrentState.EscSender and then simulating an Esc key press with PressKey.Esc, so the
 * receiving side can tell a radio-button change, Apply, Cancel or a request for the curb window
 * apart. The height offset text is parsed with the document's length units, and Apply is enabled
 * only once something is selected and a railing type is chosen.
 */
namespace PasteCurb.Entities.SelectionWindowNS.MainWindow.ViewModel
{

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Media;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.UI;
    using Common.DTOClasses;
    using Common.Enumerations;
    using Common.PressKeyNS;
    using Common.RailingTypeManagerNS;
    using Common.WpfItems;

    public class SelectWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Project units are read once in the constructor and used by both the validity check and
        /// the parser of the height offset text.
        /// </summary>
        private readonly Units _units;

        private Document _doc;
        private RelayCommand<ICloseable> _closeWindowCommand;
        private RelayCommand<ICloseable> _applyWindowCommand;
        private RelayCommand<ICloseable> _showSelectProfileWindow;
        private List<ElementType> _railingTypes;
        private ElementType _selectedType;
        private Option _option;
        private string _label;
        private string _optionOne;
        private string _optionTwo;
        private string _heightOffsetCurbString;
        private SolidColorBrush _textBoxColorBrush;
        private Visibility _relativeElevationVisibility;

        private Visibility _railingTypeVisibility;
        private bool _isChain;
        private bool _isBoundActive;
        private bool _isApplyActive;
        private bool _isSomethingSelected;

        public SelectWindowViewModel(UIApplication uiApplication, ViewInitialOptions options)
        {
            // _doc and _units must be set before InitializeRepresentationValues, which collects
            // railing types from the document.
            _doc = uiApplication.ActiveUIDocument.Document;
            _units = _doc.GetUnits();
            InitializeRepresentationValues(options);
            // Going through the Option setter already writes CurrentState.Option, marks EscSender
            // as Radiobutton and simulates an Esc press.
            Option = options.Option;
            IsChain = options.IsBound;
            IsBoundActive = options.IsBoundActive;
            // Overwrites the Radiobutton sender left by the Option assignment above, so the
            // initial state reads as user-originated.
            CurrentState.EscSender = EscSender.User;
            CloseWindowCommand = new RelayCommand<ICloseable>(CloseWindowCommandExec);
            ApplyWindowCommand = new RelayCommand<ICloseable>(ApplyWindowCommandExec);
            ShowSelectProfileWindowCommand = new RelayCommand<ICloseable>(ShowSelectProfileWindowCommandExec);
            // Routes through the setter so IsApplyActive is recomputed; with nothing selected yet
            // it becomes false and Apply starts disabled.
            IsSomethingSelected = false;
        }

        public event EventHandler OnRequestClose;
        /// <summary>
        /// Asks the view to close by raising OnRequestClose with this view model as sender; the
        /// attached handler does the actual closing.
        /// </summary>
        public void CloseView() => OnRequestClose(this, new EventArgs());

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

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
            get => _showSelectProfileWindow;
            private set => _showSelectProfileWindow = value;
        }

        public List<ElementType> RailingTypeList {
            get => _railingTypes;
            set
            {
                _railingTypes = value;
                OnPropertyChanged(nameof(RailingTypeList));
            }
        }

        public ElementType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                OnPropertyChanged(nameof(SelectedType));
                // Re-evaluates Apply, which needs a chosen type as well as a selection.
                IsApplyActive = CheckIsNobodyNull();
            }
        }

        public Option Option
        {
            get => _option;
            set
            {
                _option = value;
                CurrentState.Option = value;
                // Every change, including the one made in the constructor, interrupts the running
                // pick by simulating Esc; EscSender is set first so whoever reads CurrentState
                // knows the radio buttons caused it.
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

        public string HeightOffset
        {
            get
            {
                return _heightOffsetCurbString;
            }
            set
            {
                _heightOffsetCurbString = value;
                // The number is stored in CurrentState even when the text is blank or unparsable,
                // and both of those cases store 0, so an earlier valid value is not kept. For
                // example, "abc" gives 0 and a red text box.
                CurrentState.HeightOffset = GetValueFromString(HeightOffset);

                // Only recolours the text box; it does not stop invalid text from being stored
                // above.
                CheckValidDoubleValue(_heightOffsetCurbString);

                OnPropertyChanged(nameof(HeightOffset));
            }
        }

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
                // Mirrored into CurrentState so the selection logic sees the chain flag without a
                // reference to this view model.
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

        public bool IsSomethingSelected {
            get => _isSomethingSelected;
            set {
                // No PropertyChanged is raised for this property itself; the view learns of the
                // change only through IsApplyActive.
                _isSomethingSelected = value;
                IsApplyActive = CheckIsNobodyNull();
            }
        }

        /// <summary>
        /// True only when both a selection exists and a railing type is chosen; a chosen type with
        /// nothing selected still gives false.
        /// </summary>
        bool CheckIsNobodyNull() => IsSomethingSelected && SelectedType != null;
         
        private void CheckValidDoubleValue(string valueStr)
        {
            // Blank text counts as acceptable and keeps the neutral Azure brush, matching
            // GetValueFromString, which maps it to 0.
            if (string.IsNullOrWhiteSpace(valueStr))
            {
                TextBoxColorBrush = Brushes.Azure;
                return;
            }

            // A new FormatOptions built from the project's length unit and accuracy is used for
            // parsing, so input is read in the unit the project displays lengths in.
            FormatOptions formatOptions = _units.GetFormatOptions(SpecTypeId.Length);
            FormatOptions newFormatOptions = new FormatOptions(formatOptions.GetUnitTypeId())
            {
                Accuracy = formatOptions.Accuracy
            };

            ValueParsingOptions options = new ValueParsingOptions();
            options.SetFormatOptions(newFormatOptions);
            var validNum = UnitFormatUtils.TryParse(_units, SpecTypeId.Length, valueStr, options, out double _);

            // Only the brush is set here; the parsed number is discarded and computed again by
            // GetValueFromString.
            TextBoxColorBrush = validNum ? Brushes.Azure : Brushes.PaleVioletRed;
        }

        private void InitializeRepresentationValues(ViewInitialOptions options)
        {
            RailingTypeList = CreateRailingTypeList();
            if (CollectionChecks.jq(RailingTypeList))
            {
                // Prefers the type whose Id matches options.TypeId, so the previously used type is
                // preselected; if none matches, the first suitable type is taken. Assigning
                // SelectedType also updates IsApplyActive.
                SelectedType = RailingTypeList.FirstOrDefault(type => type.Id == options.TypeId) ?? RailingTypeList.First();
            }
        }

        /// <summary>
        /// Collects every RailingType in the document and keeps those that
        /// RailingTypeManager.IsSuitableType accepts, typed as ElementType for binding.
        /// </summary>
        private List<ElementType> CreateRailingTypeList() => new FilteredElementCollector(_doc).WhereElementIsElementType().OfClass(typeof(RailingType)).Cast<RailingType>().Where(RailingTypeManager.IsSuitableType).Cast<ElementType>().ToList();

        private double GetValueFromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0d;

            FormatOptions formatOptions = _units.GetFormatOptions(SpecTypeId.Length);
            FormatOptions newFormatOptions = new FormatOptions(formatOptions.GetUnitTypeId())
            {
                Accuracy = formatOptions.Accuracy
            };

            ValueParsingOptions options = new ValueParsingOptions();
            options.SetFormatOptions(newFormatOptions);
            // TryParse returns the value in Revit internal units (feet for length); with
            // millimetre project units, "304.8" gives 1.0.
            var validNum = UnitFormatUtils.TryParse(_units, SpecTypeId.Length, value, options, out double res);

            // Unparsable text also yields 0, so callers cannot tell a zero offset from invalid
            // input.
            return !validNum ? 0d : res;
        }

        private void ApplyWindowCommandExec(ICloseable window)
        {
            if (window is null) return;
            // Apply leaves the window open and only tells the waiting selection to finish, by
            // marking the sender as Apply and simulating Esc. A null window argument makes the
            // command do nothing.
            CurrentState.EscSender = EscSender.Apply;
            PressKey.Esc();

        }

        private void CloseWindowCommandExec(ICloseable window)
        {
            if (window is null) return;
            // The window is closed first, and EscSender is set to Cancel before the key press so
            // the handler sees the cancel reason.
            window.Close();
            CurrentState.EscSender = EscSender.Cancel;
            PressKey.Esc();
        }

        private void ShowSelectProfileWindowCommandExec(ICloseable window)
        {
            // The window argument is ignored, so unlike Apply and Close this command also runs
            // with a null parameter.
            CurrentState.EscSender = EscSender.ShowCurbWindow;
            PressKey.Esc();
        }
    }
}
