/*
 * Backs a panel that edits existing elevation notes, offering the same line-type, base-level and
 * keep-readable choices plus the selected note identifiers and an apply button state. Changing
 * keep-readable, the line type or the base level turns EnableApplyChanges on, unless Initialize is
 * true; this lets values be loaded into the panel without enabling apply. To do that, Initialize
 * has to be set before those properties are assigned and cleared afterwards. RunUpdateTextNote
 * raises the shared ExternalEvent held by ApplicationSettings, and Revit runs its handler later,
 * outside this call.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.View.Entities;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace ML.NewPickObjectAndOptionsBar.View.ViewModels
{
    public class ModifyCheckElevationViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Document m_doc;
        private clLineType m_lineType;
        private List<clLineType> m_lineTypeList;
        private ListCollectionView m_elevationBaseLevels;
        private clLevelType m_elevationBaseSelectedLevelType;
        /// <summary>
        /// Nullable, so besides true and false it can hold null, and assigning null also counts as
        /// a change.
        /// </summary>
        private bool? m_keepReadable;
        private List<string> m_selectedTextNotes;
        private ExternalEvent exEvent;
        private bool enableApplyChanges;
        /// <summary>
        /// While true, the three option setters skip enabling apply.
        /// </summary>
        private bool initialize;

        public RelayCommand RunUpdateTextNote { get; set; }
        /// <summary>
        /// For example, with Initialize false and apply disabled, setting this to true raises
        /// KeepReadable, then EnableApplyChanges becomes true and raises its own notification.
        /// There is no equality check, so re-assigning the same value still enables apply.
        /// </summary>
        public bool? KeepReadable
        {
            get => m_keepReadable;
            set
            {
                m_keepReadable = value;
                OnPropertyChanged(nameof(KeepReadable));
                if(!initialize)
                {
                    // The inner check stops a repeat EnableApplyChanges notification when apply is
                    // already enabled.
                    if(!EnableApplyChanges)
                        EnableApplyChanges = true;
                }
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
                if (!initialize)
                {
                    if (!EnableApplyChanges)
                        EnableApplyChanges = true;
                }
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
                if (!initialize)
                {
                    if (!EnableApplyChanges)
                        EnableApplyChanges = true;
                }
            }
        }

        public Document Doc { get => m_doc; set => m_doc = value; }
        /// <summary>
        /// Replacing the list raises a notification, but adding to or removing from the existing
        /// list does not.
        /// </summary>
        public List<string> SelectedTextNotes { get => m_selectedTextNotes; set { m_selectedTextNotes = value; OnPropertyChanged(nameof(SelectedTextNotes)); } }
        /// <summary>
        /// Within this class it becomes false only in the constructor; DoProcess leaves it
        /// unchanged.
        /// </summary>
        public bool EnableApplyChanges { get => enableApplyChanges; set { enableApplyChanges = value; OnPropertyChanged(nameof(EnableApplyChanges)); } }
        /// <summary>
        /// A plain flag with no notification, since it only steers the setters above.
        /// </summary>
        public bool Initialize { get => initialize; set => initialize = value; }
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
        /// The constructor writes the field rather than the property, so no notification is raised
        /// for the initial false.
        /// </summary>
        public ModifyCheckElevationViewModel(Document doc)
        {
            m_doc = doc;
            enableApplyChanges = false;
            RunUpdateTextNote = new RelayCommand(DoProcess);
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
        /// Ignores the command parameter. ExternalEvent.Raise only queues the request; Revit calls
        /// the registered handler once the API can be used, so the edit has not happened when this
        /// returns.
        /// </summary>
        private void DoProcess(object obj)
        {
            ApplicationSettings.ExternalEvent.Raise();
        }
    }
}
