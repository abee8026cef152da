/*
 * Holds the option state for a check-elevation panel that WPF binds to: a chosen line type, a
 * chosen base level from a collection view, a keep-readable flag and the panel's text and
 * background brushes. The observable setters store the value and then raise PropertyChanged with
 * the property's own name, so bound controls refresh. The constructor keeps the document and the
 * disable flag, then sets a fixed black-on-white colour scheme.
 */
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
using System.Windows.Controls;
using Autodesk.Revit.DB.Visual;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class CheckElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Document m_doc;
        private clLineType m_lineType;
        private List<clLineType> m_lineTypeList;
        private ListCollectionView m_elevationBaseLevels;
        private clLevelType m_elevationBaseSelectedLevelType;
        private bool m_keepReadable;

        private Brush background;
        private Brush textColor;
        private bool isDisableFor22;

        /// <summary>
        /// The flag is stored as given and cannot change later; LoadConfigs runs last so both
        /// brushes are set before the object is returned.
        /// </summary>
        public CheckElevationViewModel(Document doc, bool isDisableFor22)
        {
            m_doc = doc;
            this.isDisableFor22 = isDisableFor22;
            LoadConfigs(doc);
        }

        /// <summary>
        /// Read-only and fixed at construction, so it raises no change notification.
        /// </summary>
        public bool IsDisableFor22 => isDisableFor22;
        public bool KeepReadable
        {
            get => m_keepReadable;
            set
            {
                m_keepReadable = value;
                OnPropertyChanged(nameof(KeepReadable));
            }
        }
        /// <summary>
        /// Returns the backing list itself, not a copy, and has no setter.
        /// </summary>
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
        /// Unlike the other settable properties, this setter raises no PropertyChanged, so bound
        /// controls are not told when the document is replaced.
        /// </summary>
        public Document Doc { get => m_doc; set => m_doc = value; }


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
        /// <summary>
        /// Assigns through the properties, so listeners attached at that moment are notified; the
        /// background is parsed from a hex string by BrushConverter and the result is cast to
        /// Brush.
        /// </summary>
        private void LoadConfigs(Document Doc)
        {
            TextColor = Brushes.Black;
            var bc = new BrushConverter();
            BackgroundColor = (Brush)bc.ConvertFrom("#FFFFFF");
        }

        /// <summary>
        /// Returns true only when Revit's current UI theme is Dark; every other theme gives false.
        /// </summary>
        private bool DetectTheme()
        {
            var currentTheme = UIThemeManager.CurrentTheme;
            return currentTheme == UITheme.Dark ? true : false;
        }
        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is passed, and the
        /// null-conditional call does nothing when there are no subscribers.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
