/*
 * Holds the options for placing elevation annotations: the elevation and increment as entered text
 * and as doubles, the mark flag, a line type, a base level and a colour. The colour is kept twice,
 * as a Revit Color and as a WPF brush for a button, and each setter refreshes the other.
 * ShowColorPickerCommand opens Revit's colour dialog, seeded from the clicked button's background,
 * and unless it is cancelled writes the choice through RevitColor so the brush follows. Theme
 * brushes are chosen once in the constructor, falling back to light if the theme query throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using System.Runtime;
using System.Windows.Media;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using ColorConverter = IXROREL.NewPickObjectAndOptionsBar.View.ColorConverter;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class SetElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        private Document doc;
        bool _useMark;
        private clLineType _selectedLineType;
        private List<clLineType> _lineTypeList;
        /// <summary>
        /// The text and the double for elevation, and likewise for increment, are separate fields.
        /// Nothing here parses one into the other, so callers must keep each pair in step.
        /// </summary>
        private string _elevation;
        private double _elevationInternal;
        private string _incrementValue;
        private double _incrementInternal;
        private ListCollectionView _elevationBaseLevels { get; set; }
        private clLevelType _selectedElevationBase { get; set; }
        /// <summary>
        /// Written directly by the RevitColor setter, so the brush changes without running the
        /// ButtonBrush setter.
        /// </summary>
        private System.Windows.Media.Brush _buttonBrush { get; set; }
        private RelayCommand showColorPickerCommand { get; set; }
        public RelayCommand ShowColorPickerCommand
        {
            get { return showColorPickerCommand; }
            set { showColorPickerCommand = value; }
        }
        /// <summary>
        /// RevitColor and ButtonBrush stay null until a colour is assigned or picked.
        /// </summary>
        public SetElevationViewModel(Document doc)
        {
            this.doc = doc;
            ShowColorPickerCommand = new RelayCommand(ShowColorPicker);
            SetTheme(doc);
        }

        public bool UseMark
        {
            get
            {
                return _useMark;
            }
            set
            {
                _useMark = value;
                OnPropertyChanged("UseMark");
            }
        }

        public double ElevationInternal
        {
            get
            {
                return _elevationInternal;
            }
            set
            {
                _elevationInternal = value;
                OnPropertyChanged("ElevationInternal");
            }
        }

        public double IncrementInternal
        {
            get
            {
                return _incrementInternal;
            }
            set
            {
                _incrementInternal = value;
                OnPropertyChanged("IncrementInternal");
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

        public string Elevation
        {
            get
            {
                return _elevation;
            }
            set { 
                _elevation = value;
                OnPropertyChanged("Elevation");
            }
        }

        public string Increment
        {
            get { return _incrementValue; }
            set
            {
                _incrementValue = value;
                OnPropertyChanged("Increment");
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

        private Autodesk.Revit.DB.Color revitColor;
        public Autodesk.Revit.DB.Color RevitColor
        {
            get
            {
                return revitColor;
            }
            set
            {
                revitColor = value;
                // Rebuilding the brush here and announcing ButtonBrush lets a bound button repaint
                // whenever RevitColor changes, including after ShowColorPicker.
                _buttonBrush = ColorConverter.RevitColorToBrush(revitColor);
                OnPropertyChanged("ButtonBrush");
                OnPropertyChanged("RevitColor");
            }
        }

        public System.Windows.Media.Brush ButtonBrush
        {
            get { return _buttonBrush; }
            set
            {
                _buttonBrush = value;
                // Writing the revitColor field, not the RevitColor property, keeps the RevitColor
                // setter from rebuilding the brush that was just assigned. A brush that is not a
                // SolidColorBrush reaches the converter as null. Only RevitColor is announced
                // here, not ButtonBrush.
                revitColor = ColorConverter.BrushToRevitColor(_buttonBrush as System.Windows.Media.SolidColorBrush);
                OnPropertyChanged("RevitColor");
            }
        }

        /// <summary>
        /// Unlike the other elevation view models, replacing Doc here raises PropertyChanged.
        /// </summary>
        public Document Doc
        {
            get { return doc; }
            set
            { 
                doc = value;
                OnPropertyChanged("Doc");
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
        private void SetTheme(Document doc)
        {
            TextColor = System.Windows.Media.Brushes.Black;
            var IsDarkMode = false;
            // Any exception from the theme query leaves the light brushes in place.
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

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        private void ShowColorPicker(object parameter)
        {
            // The dialog is created before the try block so the finally block can dispose it on
            // every exit path, including cancel and exceptions.
            ColorSelectionDialog selectColor = new ColorSelectionDialog();

            try
            {
                // Uses the parameter as a Button. If its Background is not a SolidColorBrush, `as`
                // gives null and the dialog's OriginalColor is left at its default.
                var color = (parameter as Button).Background as System.Windows.Media.SolidColorBrush;
                if (color != null)
                {
                    selectColor.OriginalColor = ColorConverter.BrushToRevitColor(color);
                }              

                var result = selectColor.Show();

                // Cancelling leaves RevitColor and the button brush unchanged.
                if (result.Equals(ItemSelectionDialogResult.Canceled))
                    return;

                // Assigning through the property rebuilds ButtonBrush and raises both
                // notifications.
                RevitColor = selectColor.SelectedColor;
            }
            finally
            {
                (selectColor as IDisposable)?.Dispose();
            }
        }
    }

}
