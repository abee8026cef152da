/*
 * View model for the topo import window. It fills a grouped combo box in the window's dock panel
 * with the document's level-based family types, and it lists every level for an optional level
 * choice. Start must build groupedCmb before the level list is set, because that setter cascades
 * through SelectedLevel into IsSelect, which reads the combo. Changes to IsUseLevel or
 * SelectedLevel recompute IsOkEnabled and raise PropertyChanged for binding. Apply and Cancel
 * record the outcome in isApply, call PressKey.Esc and then close the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GroupedCmbForRevitFamilies;
using System.Windows;
using System.Windows.Controls;
using MBImportTopo.Common;

namespace MBImportTopo.MVVM.VM
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region properties
        private UIDocument _uidoc;
        private Document _doc;
        private Window _window;

        private RelayCommand<ICloseable> _applyCommand;

        private RelayCommand<ICloseable> _closeCommand;
        /// <summary>
        /// Static, so the outcome is shared by all instances: Apply sets it true and Cancel sets it
        /// false, both before the window closes.
        /// </summary>
        public static bool isApply = false;
        public RelayCommand<ICloseable> ApplyCommand
        {
            get => _applyCommand;
            set => _applyCommand = value;
        }

        public RelayCommand<ICloseable> CloseCommand
        {
            get => _closeCommand;
            set => _closeCommand = value;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public GroupedRevitCmb groupedCmb;
        private List<LevelElement> _levelElementsList;

        #endregion

        #region constructor
        public MainViewModel(UIDocument uidoc, Window win)
        {
            _uidoc = uidoc;
            _doc = _uidoc.Document;
            _window = win;

            Start();
            CloseCommand = new RelayCommand<ICloseable>(CancelAction);
            ApplyCommand = new RelayCommand<ICloseable>(ApplyAction);
        }
        #endregion
        #region functions
        /// <summary>
        /// After the list setter picks a default level, the last two assignments leave level use
        /// off and no level selected.
        /// </summary>
        private void Start()
        {
            ReadTopoSymbols();
            LevelElementsList = ReadLevelElements();
            IsUseLevel = false;
            SelectedLevel = null;
        }
        private void ReadTopoSymbols()
        {
            // The ids are passed as integer values to the grouped combo box, which is built inside
            // the window's "dockpnl" dock panel.
            List<int> symbolIds  = filterSymbolsSiteComponent(_doc).Select(a => a.Id.IntegerValue).ToList();


            DockPanel myDockPanel = (DockPanel)_window.FindName("dockpnl");

            groupedCmb = new GroupedRevitCmb(myDockPanel, _doc, symbolIds);

        }

        private List<LevelElement> ReadLevelElements()
        {
            List < LevelElement > list = new List < LevelElement > ();
            list.AddRange(new FilteredElementCollector(_doc).OfClass(typeof(Level)).Cast<Level>().Select(a => new LevelElement(a)).ToList());


            return list;
        }

        /// <summary>
        /// Returns family types from every model category whose runtime type is exactly
        /// FamilySymbol and whose family is placed on one level. Subclasses are excluded by the
        /// GetType comparison. Each model category id is cast to BuiltInCategory to build the
        /// multicategory filter.
        /// </summary>
        public List<Element> filterSymbolsSiteComponent(Document doc)
        {
            List<BuiltInCategory> categoryIntIds = new List<BuiltInCategory>();
            foreach (Category cat in doc.Settings.Categories)
            {
                if(cat.CategoryType == CategoryType.Model) 
                {
                    categoryIntIds.Add((BuiltInCategory)cat.Id.IntegerValue);
                }
            }

            FilteredElementCollector Col = new FilteredElementCollector(doc);
            ElementMulticategoryFilter filter =
                new ElementMulticategoryFilter(categoryIntIds);
            Col.WherePasses(filter);

            return Col.WhereElementIsElementType().Where(a => a.GetType() == typeof(FamilySymbol)).Cast<FamilySymbol>().Where(a => a.Family.FamilyPlacementType == FamilyPlacementType.OneLevelBased).ToList().Cast<Element>().ToList();
        }
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void CancelAction(ICloseable win)
        {
            isApply = false;
            PressKey.Esc();
            // The flag and the key call happen even when no window is passed; only the close is
            // skipped.
            if (win == null)
                return;

           
            win.Close();
        }

        private void ApplyAction(ICloseable win)
        {
           
            isApply = true;
            PressKey.Esc();

            
            if (win == null)
                return;
            win.Close();
        }
        #endregion


        #region windowedit
        public List<LevelElement> LevelElementsList
        {
            get => _levelElementsList;
            set
            {
                _levelElementsList = value;
                // Prefers the active view's level. For a view without a level, GenLevel is null,
                // so nothing matches and the first level is used. First throws if the document has
                // no levels.
                var level = LevelElementsList.FirstOrDefault(a => a.ElementId.Equals(_uidoc.ActiveView.GenLevel?.Id));
                SelectedLevel = level ?? LevelElementsList.First();
                OnPropertyChanged(nameof(LevelElementsList));
            }
        }
        private LevelElement _selectedLevel;

        public LevelElement SelectedLevel
        {
            get => _selectedLevel;
            set
            {
                _selectedLevel = value;
                IsOkEnabled = IsSelect();
                OnPropertyChanged(nameof(SelectedLevel));
            }
        }

        private bool _isUseLevel;

        public bool IsUseLevel
        {
            get => _isUseLevel;
            set
            {
                _isUseLevel = value;
                // Turning level use off drops the selected level, so a stale choice cannot stay
                // behind.
                if (!_isUseLevel)
                {
                    SelectedLevel = null;
                    OnPropertyChanged(nameof(SelectedLevel));
                }
                OnPropertyChanged(nameof(IsUseLevel));

                IsOkEnabled = IsSelect();
            }
        }
        private bool IsSelect()
        {
            // OK is enabled only when the combo has items and either level use is off or a level
            // is chosen. For example, 3 items with IsUseLevel true and no level gives false.
            return groupedCmb.GetCmbFromControl().Items.Count > 0 && (SelectedLevel != null && IsUseLevel || !IsUseLevel);
        }
        private bool _isOkEnabled;
        public bool IsOkEnabled
        {
            get => _isOkEnabled;
            set
            {
                _isOkEnabled = value;
                OnPropertyChanged(nameof(IsOkEnabled));
            }
        }
        #endregion
    }
}
