/*
 * Holds the bound state of an elevation-check options panel. The user picks a line type from
 * LineTypeList and a base level from ElevationBaseLevels, and there are two flags: KeepReadable,
 * which can be edited, and IsDisableFor22, which is read-only. Each settable property stores its
 * value and raises PropertyChanged with its own name so bound controls refresh. Background and
 * text brushes are chosen from the Revit UI theme by SetTheme, which only the constructor calls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using System.Runtime;
using System.Windows.Data;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.CodeDom;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class CheckElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        private Document doc;
        private clLineType _selectedLineType;
        private List<clLineType> _lineTypeList;
        private ListCollectionView _elevationBaseLevels { get; set; }
        private clLevelType _selectedElevationBase { get; set; }
        private bool _keepReadable { get; set; }
        /// <summary>
        /// Set only in the constructor; IsDisableFor22 has no setter, so the value is fixed for the
        /// view model's lifetime and never raises a change event.
        /// </summary>
        private bool _isDisableFor22 { get; set; }
        /// <summary>
        /// The line type list, base levels and both selections stay null until a caller assigns
        /// them; only the document, the flag and the theme brushes are set here.
        /// </summary>
        public CheckElevationViewModel(Document doc, bool isDisableFor22)
        {
            this.doc = doc;
            _isDisableFor22 = isDisableFor22;
            SetTheme(doc);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsDisableFor22
        {
            get { return _isDisableFor22; }
        }

        public bool KeepReadable
        {
            get { return _keepReadable; }
            set
            {
                _keepReadable = value;
                OnPropertyChanged("KeepReadable");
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
            }
        }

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
            }
        }

        /// <summary>
        /// Unlike the other properties, replacing Doc raises no PropertyChanged, so bindings to it
        /// do not refresh.
        /// </summary>
        public Document Doc
        {
            get { return doc; }
            set { doc = value; }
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
        /// <summary>
        /// TextColor is set to Black first so the light branch only needs a background, while the
        /// dark branch overrides both brushes.
        /// </summary>
        private void SetTheme(Document doc)
        {
            TextColor = System.Windows.Media.Brushes.Black;
            var IsDarkMode = false;
            // Any exception from the theme query is swallowed and leaves IsDarkMode false, so the
            // panel falls back to the light brushes.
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
            // Only UITheme.Dark counts as dark; every other theme value gives the light brushes.
            var result = UIThemeManager.CurrentTheme == UITheme.Dark;
            return result;
        }

        /// <summary>
        /// Setters pass the name explicitly; CallerMemberName fills it only when the argument is
        /// omitted. With no subscribers the null-conditional call does nothing.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName]string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
