/*
 * Backs a panel for placing elevation marks. It holds a use-mark flag, a line type, the elevation
 * and increment each as text and as a double, a base level, and one colour kept both as a Revit
 * Color and as a WPF Brush. ShowColorPickerCommand opens Revit's colour dialog, starting from the
 * clicked button's colour when it has one, and stores the choice through RevitColor. The
 * RevitColor setter then rebuilds ButtonBrush, so the button's binding follows the new colour. The
 * text and numeric forms of elevation and increment are separate: no setter here converts one into
 * the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Media;
using Autodesk.Revit.DB.Visual;
using System.Windows.Controls;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class SetElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Document m_doc;
        private bool m_useMark;
        private clLineType m_lineType;
        private List<clLineType> m_lineTypeList;
        /// <summary>
        /// Elevation and ElevationInternal are held side by side; neither setter updates the other,
        /// and the same holds for Increment and IncrementInternal.
        /// </summary>
        private string m_elevation;
        private double m_elevationInternal;
        private string m_increment;
        private double m_incrementInternal;
        private ListCollectionView m_elevationBaseLevels;
        private clLevelType m_elevationBaseSelectedLevelType;
        private Brush buttonBrush;
        /// <summary>
        /// Paired with buttonBrush; each of the two colour setters refreshes the other field
        /// directly.
        /// </summary>
        private Autodesk.Revit.DB.Color revitColor;
        public RelayCommand ShowColorPickerCommand { get; set; }

        public bool UseMark
        {
            get => m_useMark;
            set
            {
                m_useMark = value;
                OnPropertyChanged(nameof(UseMark));
            }
        }

        public List<clLineType> LineTypeList => m_lineTypeList;

        public clLineType SelectedLineType
        {
            get
            {
                return m_lineType;
            }
            set
            {
                m_lineType = value;
                OnPropertyChanged(nameof(SelectedLineType));
            }
        }

        public string Elevation
        {
            get => m_elevation;
            set
            {
                m_elevation = value;
                OnPropertyChanged(nameof(Elevation));
            }
        }

        public double ElevationInternal
        {
            get => m_elevationInternal;
            set
            {
                m_elevationInternal = value;
                OnPropertyChanged(nameof(ElevationInternal));
            }
        }

        public string Increment
        {
            get => m_increment;
            set
            {
                m_increment = value;
                OnPropertyChanged(nameof(Increment));
            }
        }

        public double IncrementInternal
        {
            get => m_incrementInternal;
            set
            {
                m_incrementInternal = value;
                OnPropertyChanged(nameof(IncrementInternal));
            }
        }

        public ListCollectionView ElevationBaseLevels
        {
            get { return m_elevationBaseLevels; }
            set
            {
                m_elevationBaseLevels = value;
                OnPropertyChanged(nameof(ElevationBaseLevels));
            }
        }

        public clLevelType SelectedElevationBase
        {
            get
            {
                return m_elevationBaseSelectedLevelType;
            }
            set
            {
                m_elevationBaseSelectedLevelType = value;
                OnPropertyChanged(nameof(SelectedElevationBase));
            }
        }
        /// <summary>
        /// Writes the buttonBrush field, not the ButtonBrush property, so the brush is not
        /// converted back into a Color again. It raises both names so controls bound to either
        /// property refresh.
        /// </summary>
        public Autodesk.Revit.DB.Color RevitColor
        {
            get => revitColor; set
            {
                revitColor = value;
                buttonBrush = ColorConverter.RevitColorToBrush(revitColor);
                OnPropertyChanged(nameof(ButtonBrush));
                OnPropertyChanged(nameof(RevitColor));
            }
        }
        /// <summary>
        /// The "as" cast means a brush that is not a SolidColorBrush reaches BrushToRevitColor as
        /// null.
        /// </summary>
        public Brush ButtonBrush
        {
            get => buttonBrush; set
            {
                buttonBrush = value;
                revitColor = ColorConverter.BrushToRevitColor(buttonBrush as SolidColorBrush);
                OnPropertyChanged(nameof(RevitColor));
            }
        }

        /// <summary>
        /// Unlike the other view models in this namespace, replacing the document here raises a
        /// notification.
        /// </summary>
        public Document Doc { get => m_doc; set { m_doc = value; OnPropertyChanged(nameof(Doc)); } }
        public Brush BackgroundColor
        {
            get => background;
            set
            {
                background = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }
        public Brush TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }
        private Brush background;
        private Brush textColor;

        /// <summary>
        /// The command is created before LoadConfigs, so it exists before any binding reads it.
        /// </summary>
        public SetElevationViewModel(Document doc)
        {
            m_doc = doc;
            ShowColorPickerCommand = new RelayCommand(ChangeColor);
            LoadConfigs(doc);
        }

        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void LoadConfigs(Document Doc)
        {
            TextColor = Brushes.Black;
            var bc = new BrushConverter();
            BackgroundColor = (Brush)bc.ConvertFrom("#FFFFFF");
        }

        private bool DetectTheme()
        {
            var currentTheme = UIThemeManager.CurrentTheme;
            return currentTheme == UITheme.Dark ? true : false;
        }
        /// <summary>
        /// The command parameter is expected to be the clicked Button. If it is a Button with a
        /// solid background, that colour seeds the dialog; otherwise the dialog opens with its own
        /// default. The using block disposes the dialog on every path, including the early return.
        /// </summary>
        private void ChangeColor(object obj)
        {
            using (ColorSelectionDialog csd = new ColorSelectionDialog())
            {
                if (obj is System.Windows.Controls.Button bt)
                {
                    if (bt.Background is SolidColorBrush brush)
                    {
                        csd.OriginalColor = ColorConverter.BrushToRevitColor(brush);
                    }
                }
                var result = csd.Show();
                // Only Canceled is treated as a refusal and leaves RevitColor unchanged; any other
                // result takes SelectedColor.
                if (result.Equals(ItemSelectionDialogResult.Canceled)) return;
                // For example, after picking a colour c, RevitColor becomes c, buttonBrush becomes
                // RevitColorToBrush(c), and both ButtonBrush and RevitColor raise notifications.
                RevitColor = csd.SelectedColor;
            }
        }
    }
}
