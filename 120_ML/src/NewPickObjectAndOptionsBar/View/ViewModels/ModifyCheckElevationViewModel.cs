/*
 * Backs a panel that changes existing elevation text notes. It holds the line type, base level,
 * KeepReadable choice and the SelectedTextNotes list. After loading, a change to the line type,
 * base level or KeepReadable turns on EnableApplyChanges. The Initialize flag separates loading
 * from user edits: while it is true, those setters store values without enabling Apply.
 * RunUpdateTextNote raises the shared ApplicationSettings.ExternalEvent, so the view model does no
 * document work itself. Theme brushes are chosen once in the constructor, falling back to light if
 * the theme query throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Media;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class ModifyCheckElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        private Document doc;
        private clLineType _selectedLineType;
        private List<clLineType> _lineTypeList;
        private ListCollectionView _elevationBaseLevels { get; set; }
        private clLevelType _selectedElevationBase { get; set; }
        private bool? _keepReadable { get; set; }
        private List<string> _selectedTextNotes { get; set; }

        private ExternalEvent externalEvent;

        /// <summary>
        /// False after construction; turned on by the three edit setters below or through
        /// EnableApplyChanges.
        /// </summary>
        private bool _enableApplyChanges { get; set; }

        private bool _initialize;
        /// <summary>
        /// A plain flag with no notification. Set it to true before filling in the initial values
        /// and back to false afterwards; otherwise the loading itself enables Apply.
        /// </summary>
        public bool Initialize
        {
            get { return _initialize; }
            set { _initialize = value; }
        }

        private RelayCommand _runUpdateTextNote;
        public RelayCommand RunUpdateTextNote
        {
            get { return _runUpdateTextNote; }
            set { _runUpdateTextNote = value; }
        }
        /// <summary>
        /// Apply starts disabled, and the command is wired before the theme is chosen.
        /// </summary>
        public ModifyCheckElevationViewModel(Document doc)
        {
            this.doc = doc;
            this._enableApplyChanges = false;

            // RunUpdateTextNoteCommand ignores the command parameter.
            RunUpdateTextNote = new RelayCommand(RunUpdateTextNoteCommand);

            SetTheme(doc);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nullable: null is stored and notified like any other value, and it also counts as a user
        /// change.
        /// </summary>
        public bool? KeepReadable
        {
            get { return _keepReadable; }
            set
            {
                _keepReadable = value;
                OnPropertyChanged("KeepReadable");
                // Enabling happens only outside initialization and only while Apply is still off.
                // For example, with Initialize false and Apply off, setting SelectedLineType sets
                // the field to true and raises EnableApplyChanges once; later edits raise nothing
                // more for it.
                if (!_initialize)
                {
                    if (EnableApplyChanges == false)
                    {
                        _enableApplyChanges = true;
                        OnPropertyChanged("EnableApplyChanges");
                    }
                }
            }
        }

        public List<clLineType> LineTypeList
        {
            get { return _lineTypeList; }
            set
            {
                _lineTypeList = value;
                OnPropertyChanged("LineTypeList");
            }
        }

        public clLineType SelectedLineType
        {
            get { return _selectedLineType; }
            set
            {
                _selectedLineType = value;
                OnPropertyChanged("SelectedLineType");
                // Same rule as KeepReadable: the first change after loading enables Apply.
                if (!_initialize)
                {
                    if (EnableApplyChanges == false)
                    {
                        _enableApplyChanges = true;
                        OnPropertyChanged("EnableApplyChanges");
                    }
                }

            }
        }

        /// <summary>
        /// Replacing the list of levels does not enable Apply; only a new selection does.
        /// </summary>
        public System.Windows.Data.ListCollectionView ElevationBaseLevels
        {
            get { return _elevationBaseLevels; }
            set
            {
                _elevationBaseLevels = value;
                OnPropertyChanged("ElevationBaseLevels");
            }
        }

        public clLevelType SelectedElevationBase
        {
            get { return _selectedElevationBase; }
            set
            {
                _selectedElevationBase = value;
                OnPropertyChanged("SelectedElevationBase");
                // Same rule as KeepReadable: the first change after loading enables Apply.
                if (!_initialize)
                {
                    if (EnableApplyChanges == false)
                    {
                        _enableApplyChanges = true;
                        OnPropertyChanged("EnableApplyChanges");
                    }
                }
            }
        }

        public Document Doc
        {
            get { return doc; }
            set { doc = value; }
        }

        /// <summary>
        /// Assigning the selected notes never touches EnableApplyChanges, whatever the Initialize
        /// state.
        /// </summary>
        public List<string> SelectedTextNotes
        {
            get { return _selectedTextNotes; }
            set { 
                _selectedTextNotes = value;
                OnPropertyChanged("SelectedTextNotes");
            }
        }

        /// <summary>
        /// This setter notifies on every assignment, even of the same value. Setting it to false
        /// re-arms the edit setters, so the next change enables Apply again.
        /// </summary>
        public bool EnableApplyChanges
        {
            get { return _enableApplyChanges; }
            set { _enableApplyChanges = value;
                OnPropertyChanged("EnableApplyChanges");
            }
        }

        private System.Windows.Media.Brush _backgroundColor;
        public System.Windows.Media.Brush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        private System.Windows.Media.Brush _textColor;
        public System.Windows.Media.Brush TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        private void SetTheme(Document doc)
        {
            TextColor = System.Windows.Media.Brushes.Black;
            var IsDarkMode = false;
            // Any exception from the theme query leaves IsDarkMode false and selects the light
            // brushes.
            try { IsDarkMode = UseDarkMode(); } catch { }

            if (IsDarkMode)
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                BackgroundColor = (System.Windows.Media.Brush)bc.ConvertFrom("#333332");
                TextColor = System.Windows.Media.Brushes.White;
            }
            else
            {
                System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();
                BackgroundColor = (System.Windows.Media.Brush)bc.ConvertFrom("#dbdbdb");
            }
        }

        private bool UseDarkMode()
        {
            var result = UIThemeManager.CurrentTheme == UITheme.Dark;
            return result;
        }

        /// <summary>
        /// Does not check EnableApplyChanges or Initialize; it only raises the static
        /// ApplicationSettings.ExternalEvent, which is shared with any other caller.
        /// </summary>
        private void RunUpdateTextNoteCommand(object parameter)
        {
            ApplicationSettings.ExternalEvent.Raise();
        }
    }
}
