/*
 * Drives the external civil data window's view model: it picks a Rhino .3dm file, reads its unit
 * system and layer tree, fills a grouped Revit family combobox, toggles column widths and panel
 * visibility, and maps each Rhino object's colors to Revit material and line style names. The
 * partial class keeps shared state in fields set up by InitVariables (_doc, _uiApp,
 * _previewCreator), so that method has to run before any code that reads the document or builds a
 * preview. Edits made while the window is open are wrapped in one Revit TransactionGroup, started
 * by StartAction or Restart and merged by StopAction. Restart reads the current StartMode to
 * decide whether to rebuild the preview, and PrepareToRestart hands control to the material
 * browser through an external event before the window closes. Layer check commands walk the
 * TreeItem hierarchy held in LayerItems and raise a change notification for the whole collection
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using MaterialBrowser.Commands;
using Newtonsoft.Json;
using Rhino.FileIO;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.InitialSettingsStorageNS;
using InsertCivilData.Entities.PreviewCreatorNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Entities.Views.Misc.DTO;
using InsertCivilData.IoC;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;
using GroupedCmbForRevitFamilies;
using Color = Rhino.Display.Color4f;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Looks up the unit by exact, case-sensitive name in RhinoUnits. If nothing matches,
        /// RhinoUnit keeps its old value and no notification is raised. For example, "millimeters"
        /// selects the entry whose Name is "millimeters".
        /// </summary>
        public void GetRhinoUnit(string unit)
        {
            var selectedRhinoUnit =
                RhinoUnits.Where(x => x.Name == unit)
                    .FirstOrDefault();

            if (selectedRhinoUnit != null)
            {
                RhinoUnit = selectedRhinoUnit;
                OnPropertyChanged(nameof(RhinoUnit));
            }

        }

        /// <summary>
        /// Turns the int ids kept in FamSymbs into Revit ElementIds through the long constructor.
        /// The result has the same length and order as the input, and an empty list gives an empty
        /// list.
        /// </summary>
        private List<ElementId> FamSybsToElementsIds(List<int> Ids)
        {
            List<ElementId> ids = new List<ElementId>();
            foreach (var famsymb in Ids)
            {
                ids.Add(new ElementId((long)famsymb));
            }
            return ids;

        }

        /// <summary>
        /// Refreshes FamSymbs every time, but builds the combobox only when the named DockPanel has
        /// no children yet, so a second call on a filled panel leaves the current control and
        /// SelectedItem as they are. The FindName result is cast straight to DockPanel, so the
        /// panel name must name a DockPanel in the window.
        /// </summary>
        public void AddFamilyCombobox(System.Windows.Window win, string panelName)
        {
            FamSymbs = CollectFamilyInsteadBlockElements();
            DockPanel dPanel = (DockPanel)win.FindName(panelName);
            if (dPanel.Children.Count >= 1)
            {
            }
            else
            {

                groupedCmb = new GroupedCmbForRevitFamilies.GroupedRevitCmb(
                    dPanel,
                    _doc,
                    FamSybsToElementsIds(FamSymbs));
                if (FamSymbs.Count > 0)
                {
                    // When symbols exist, the selection starts at whatever item the combobox
                    // selects by default.
                    SelectedItem = groupedCmb.GetSelectedItemId().Value; 
                }
                else
                {
                    // -1 marks that nothing is selected; RefreshGroupCombobox treats -1 and 0 the
                    // same way.
                    SelectedItem = -1;
                }
            }

        }

        //VALID FAMILIES
        public List<int> CollectFamilyInsteadBlockElements()
        {
            // Gathers every FamilySymbol in the document that passes Common.Data.IsElementProper
            // and keeps its id as an int. Ids are held as int here and widened back to long in
            // FamSybsToElementsIds, so the round trip only holds for ids inside the int range.
            var familySymbolsIds = new FilteredElementCollector(_doc)
                .OfClass(typeof(FamilySymbol))
                .Where(Common.Data.IsElementProper)
                .Cast<FamilySymbol>()
                .Select(familySymbol => (int)familySymbol.Id.Value).ToList().Cast<int>().ToList();
            
            return familySymbolsIds;
        }
        /// <summary>
        /// Rebuilds the combobox from scratch: it clears the panel, collects the symbols again,
        /// creates a new GroupedRevitCmb in the panel and selects newFamSymbId.
        /// </summary>
        public void RefreshGroupCombobox(GroupedRevitCmb _groupcmd, int newFamSymbId, DockPanel dPanel)
        {
            dPanel.Children.Clear();
            FamSymbs = CollectFamilyInsteadBlockElements();
            // Adds a newly created symbol that the collector did not return, for example one
            // rejected by IsElementProper, so it can still be selected. 0 and -1 are treated as
            // "no symbol" and are never added.
            if (!FamSymbs.Contains(newFamSymbId) && newFamSymbId != 0 && newFamSymbId != -1)
            {
                FamSymbs.Add(newFamSymbId);
            }

            OnPropertyChanged(nameof(FamSymbs));
            _groupcmd = new GroupedCmbForRevitFamilies.GroupedRevitCmb(
                dPanel,
                _doc,
                FamSybsToElementsIds(FamSymbs));

            // The selection is set before the refresh below, so GetSelectedItemId reads the new
            // symbol and not the default first item.
            _groupcmd.SetSelectedItem(new ElementId((long)newFamSymbId));

            if (FamSymbs.Count > 0)
            {
                // The items are refreshed and the layout updated before the selected id is read
                // back into SelectedItem.
                _groupcmd.GetCmbFromControl().Items.Refresh();
                _groupcmd.GetCmbFromControl().UpdateLayout();
                _groupcmd.UpdateLayout();
                SelectedItem = _groupcmd.GetSelectedItemId().Value;
            }
            else
            {
            
                SelectedItem = -1;
            }


        }

        public List<int> FamSymbs
        {
            get => _famSymbs;
            set
            {
                _famSymbs = value;
                OnPropertyChanged(nameof(FamSymbs));
            }
        }

        private DisplayStyleItem SetSelectedDisplayStyle()
        {
            InitialSettings initialSettings =
                InsertCivilData.IoC.IoCContainer.ResolveMain<InsertCivilData.Entities.InitialSettingsStorageNS.IInitialSettingsStorage>()
                    .Get(_doc);

            // Uses the display style saved in the document's initial settings when that style is
            // among the valid items. Otherwise it falls back to the first item, and it returns
            // null when DisplayStyleItems is empty.
            var result = DisplayStyleItems.FirstOrDefault(x => x.DisplayStyle.Equals(initialSettings.DisplayStyle)) ??
                         DisplayStyleItems.FirstOrDefault();

            return result;
        }
        private IList<DisplayStyleItem> CollectDisplayStyleItems()
        {
            // Wraps every value of the Revit DisplayStyle enum and keeps only the wrappers whose
            // IsValid is true, in enum order.
            var items =
                System.Enum.GetValues(typeof(DisplayStyle))
                    .Cast<DisplayStyle>()
                    .Select(s => new DisplayStyleItem(s))
                    .Where(x => x.IsValid)
                    .ToList();
            return items;
        }
        private void StartTransactionGroup()
        {
            // Skips the start when a live group has already started, so the group is never started
            // twice. Restart can therefore start the group itself and still call StartAction.
            var isValid = IsTransactionValidToStart();
            if (!isValid)
                return;
            _transactionGroup = new TransactionGroup(_doc);
            _transactionGroup.Start("Insert Data");


        }

        private bool IsTransactionValidToStart()
        {
            // True when there is no group, when the group is no longer a valid Revit object, or
            // when it exists but has not started. In every one of these cases a new group is
            // created in place of the old one.
            return _transactionGroup is not { IsValidObject: true } || !_transactionGroup.HasStarted();
        }

        private void StopTransactionGroup()
        {
            var isValid = IsTransactionGroupValidToFinish();
            if (!isValid)
                return;
            // Assimilate merges every transaction committed inside the group into a single undo
            // step named "Insert Data". Dispose then releases the group, and IsValidObject on it
            // is no longer true after that.
            _transactionGroup.Assimilate();
            _transactionGroup.Dispose();

        }
        private bool IsTransactionGroupValidToFinish()
        {
            // Finishing is allowed only for a live group that has started, so StopAction does
            // nothing when no group is open.
            return _transactionGroup != null && _transactionGroup.IsValidObject && _transactionGroup.HasStarted();
        }

       
        /// <summary>
        /// Must run before any command that uses _doc, _uiApp or _previewCreator. The document is
        /// taken from the active UI document at the time of the call.
        /// </summary>
        private void InitVariables(UIApplication uiApplication)
        {

            _uiApp = uiApplication;
            _previewCreator = IoCContainer.ResolveMain<IPreviewCreator>();
            _doc = uiApplication.ActiveUIDocument.Document;
        }

        #region ICommands

        #region ShowAddCivilDataWindowCommandRegion

        /// <summary>
        /// Each command getter here returns a new RelayCommand on every read, bound to the matching
        /// private handler.
        /// </summary>
        public RelayCommand<System.Windows.Window> ShowAddCivilDataWindowCommand
        {
            get { return new RelayCommand<System.Windows.Window>(ShowAddCivilDataWindow); }
        }

        #endregion

        #region OpenFileCommand

        public RelayCommand OpenFileCommand
        {
            get { return new RelayCommand(OpenFile); }
        }

        #endregion

        #region RestartCommandRegion

        public RelayCommand<System.Windows.Window> RestartCommand
        {
            get { return new RelayCommand<System.Windows.Window>(Restart); }
        }

        #endregion

        #region ShowSelectBlocksCommand

        public RelayCommand ShowList
        {
            get
            {
                return new RelayCommand(ShowListMet); 
            }
        }

        #endregion

        #region HideSelectBlocksCommand

        public RelayCommand HideList
        {
            get { return new RelayCommand(HideListMet); }
        }

        #endregion

        #region HideShowWidthCommands

        public RelayCommand NameVisibilityCommand
        {
            get { return new RelayCommand(HideShowName); }
        }



        public RelayCommand LayerVisibilityCommand
        {
            get { return new RelayCommand(HideShowLayer); }
        }



        public RelayCommand CategoryVisibilityCommand
        {
            get { return new RelayCommand(HideShowCategory); }
        }



        #endregion

        #region CheckMethods

        public RelayCommand CheckAllCommand
        {
            get { return new RelayCommand(CheckAll); }
        }
        /// <summary>
        /// Sets every top-level layer item to checked. Any propagation to child items depends on
        /// the TreeItem setter.
        /// </summary>
        private void CheckAll(object obj)
        {
            foreach (var child in LayerItems)
            {
                child.IsChecked = true;
            }

            OnPropertyChanged(nameof(LayerItems));
        }

        public RelayCommand CheckNoneCommand
        {
            get { return new RelayCommand(CheckNone); }
        }
        /// <summary>
        /// Sets every top-level layer item to unchecked. As with CheckAll, only the top level is
        /// assigned here.
        /// </summary>
        private void CheckNone(object obj)
        {
            foreach (var child in LayerItems)
            {
                child.IsChecked = false;
            }

            OnPropertyChanged(nameof(LayerItems));
        }

        public RelayCommand InvertCommand
        {
            get { return new RelayCommand(Invert); }
        }
        /// <summary>
        /// Flips checked and unchecked items. An item whose IsChecked is null (partly checked) is
        /// not flipped; its children are inverted instead, down to five levels. At the fifth level,
        /// items still in the null state are left unchanged.
        /// </summary>
        private void Invert(object obj)
        {
            foreach (var child1 in LayerItems)
            {
                if (child1.IsChecked == false)
                {
                    child1.IsChecked = true;

                }
                else if (child1.IsChecked == true)
                {
                    child1.IsChecked = false;
                }
                else
                {
                    foreach (var child2 in child1.Children)
                    {
                        if (child2.IsChecked == false)
                        {
                            child2.IsChecked = true;
                        }
                        else if (child2.IsChecked == true)
                        {
                            child2.IsChecked = false;
                        }
                        else
                        {
                            foreach (var child3 in child2.Children)
                            {
                                if (child3.IsChecked == false)
                                {
                                    child3.IsChecked = true;

                                }
                                else if (child3.IsChecked == true)
                                {
                                    child3.IsChecked = false;

                                }
                                else
                                {
                                    foreach (var child4 in child3.Children)
                                    {
                                        if (child4.IsChecked == false)
                                        {
                                            child4.IsChecked = true;

                                        }
                                        else if (child4.IsChecked == true)
                                        {
                                            child4.IsChecked = false;

                                        }
                                        else
                                        {
                                            foreach (var child5 in child4.Children)
                                            {
                                                if (child5.IsChecked == false)
                                                {
                                                    child5.IsChecked = true;
                                                }
                                                else if (child5.IsChecked == true)
                                                {
                                                    child5.IsChecked = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // One notification for the whole collection, raised after all flips, so bindings
            // refresh once.
            OnPropertyChanged(nameof(LayerItems));

        }
        #endregion
        /// <summary>
        /// Fills RhinoRevitMaterials and RhinoRevitLineStyles with exactly one entry each that
        /// pairs a Rhino color with a Revit name. Both lists are replaced, not appended to.
        /// </summary>
        public void SetMaterialData(RhinoObject rhinoObject)
        {
            var mat = DefaultMaterial();

                       //Replace Material
            if (IsRestart && MaterialBrowserManager.Material != null)
            {
                RhinoRevitMaterials = new List<RhinoStyle>();
                RhinoRevitMaterials.Add(new RhinoStyle(rhinoObject.RhinoDisplayColor,
                    MaterialBrowserManager.Material.Name));
                RhinoRevitLineStyles = WindowsData.RhinoRevitLineStylesList;
            }
            else
            {
                RhinoRevitMaterials = new List<RhinoStyle>();

                // Uses the object's replacement material only when the flag is set and the id
                // still resolves to an element in the document; otherwise the name from
                // DefaultMaterial stays.
                if (rhinoObject.IsReplaceMaterial && rhinoObject.Material != null)
                {
                    var material = (Material)_doc.GetElement(rhinoObject.Material.Id);
                    if (material != null)
                    {
                        mat = material.Name;
                    }
                }

                RhinoRevitMaterials.Add(new RhinoStyle(rhinoObject.RhinoDisplayColor, mat));

                RhinoRevitLineStyles = new List<RhinoStyle>();

                // The default line style name is the Name of the first entry in
                // InstancesParametersList. It is replaced only when the object carries a
                // replacement graphics style that resolves in the document.
                var graphicsStyleType = InstancesParametersList.FirstOrDefault().Name;
                if (rhinoObject.IsReplaceGraphicsStyle && rhinoObject.GraphicsStyle != null)
                {
                    var graphicsStyle = (GraphicsStyle)_doc.GetElement(rhinoObject.GraphicsStyle.Id);
                    if (graphicsStyle != null)
                    {
                        graphicsStyleType = graphicsStyle.Name;
                    }
                    
                }
                RhinoRevitLineStyles.Add(new RhinoStyle(rhinoObject.LinesColor, graphicsStyleType));
            }
            OnPropertyChanged(nameof(RhinoRevitMaterials));
            OnPropertyChanged(nameof(RhinoRevitLineStyles));
        }
        /// <summary>
        /// Lets the user choose a .3dm file, then sets the unit and rebuilds the layer tree.
        /// Nothing changes when the dialog is cancelled.
        /// </summary>
        private void OpenFile(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Rhinoceros File (*.3dm) |*.3dm";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RhinoFilePath = dialog.FileName;
                OnPropertyChanged(nameof(RhinoFilePath));
                // An already loaded RhinoModel takes priority, and the file at RhinoFilePath is
                // read only when RhinoModel is null.
                var file = RhinoModel ?? Rhino.FileIO.File3dm.Read(RhinoFilePath);
                var unitSystem = file.Settings.ModelUnitSystem;
                // Unit systems not listed below keep "foot". The strings must match the Name
                // values in RhinoUnits, or GetRhinoUnit leaves the unit unchanged.
                string unit = "foot";
                switch (unitSystem)
                {
                    case Rhino.UnitSystem.Meters:
                        unit = "meters";
                        break;
                    case Rhino.UnitSystem.Millimeters:
                        unit = "millimeters";
                        break;
                    case Rhino.UnitSystem.Kilometers:
                        unit = "kilometers";
                        break;
                    case Rhino.UnitSystem.Decimeters:
                        unit = "decimeters";
                        break;
                    case Rhino.UnitSystem.Centimeters:
                        unit = "centimeters";
                        break;
                    case Rhino.UnitSystem.Feet:
                        unit = "foot";
                        break;
                    case Rhino.UnitSystem.Inches:
                        unit = "inch";
                        break;
                    case Rhino.UnitSystem.Miles:
                        unit = "miles";
                        break;
                }
                GetRhinoUnit(unit);

                // Replacing LayerItems with a new collection drops any earlier check states.
                var layers = LayerTreeHelper.GetAllLayersFromRhino(file);
                LayerItems = new ObservableCollection<TreeItem>(layers);
                OnPropertyChanged(nameof(LayerItems));
            }
        }

        /// <summary>
        /// Toggles the column between hidden (0) and 50. Any other width is left as it is, but a
        /// notification is still raised.
        /// </summary>
        private void HideShowName(object obj)
        {
            if (NameWidth == 0)
            {
                NameWidth = 50;
            }

            else if (NameWidth == 50)
            {
                NameWidth = 0;
            }
            OnPropertyChanged(nameof(NameWidth));
        }
        /// <summary>
        /// Same 0 and 50 toggle as HideShowName, applied to the layer column.
        /// </summary>
        private void HideShowLayer(object obj)
        {
            if (LayerWidth == 0)
            {
                LayerWidth = 50;
            }

            else if (LayerWidth == 50)
            {
                LayerWidth = 0;
            }
            OnPropertyChanged(nameof(LayerWidth));
        }
        /// <summary>
        /// Same 0 and 50 toggle, applied to the category column.
        /// </summary>
        private void HideShowCategory(object obj)
        {
            if (CategoryWidth == 0)
            {
                CategoryWidth = 50;
            }

            else if (CategoryWidth == 50)
            {
                CategoryWidth = 0;
            }
            OnPropertyChanged(nameof(CategoryWidth));
        }


        #region SelectOrShowButtons


        /// <summary>
        /// Collapses the block selection panel, shows the button that reopens it, and sets the
        /// panel width to 0. ShowListMet is its counterpart.
        /// </summary>
        private void HideListMet(object obj)
        {
            SelectBlocksVisibility = Visibility.Collapsed;
            ShowButtonVisibility = Visibility.Visible;
            SelectBlockWidth = 0;
            OnPropertyChanged(nameof(SelectBlockWidth));
        }
        public Visibility ShowButtonVisibility
        {
            get
            {
                return _showButtonVisibility;
            }
            set
            {

                 _showButtonVisibility = value;
                OnPropertyChanged(nameof(ShowButtonVisibility));
            }
        }
        public Visibility SelectBlocksVisibility
        {
            get
            {
                return _selectBlocksVisibility;
            }
            set
            {
                _selectBlocksVisibility = value;
                OnPropertyChanged(nameof(SelectBlocksVisibility));
            }
        }


        #endregion
        /// <summary>
        /// Each of these flag setters stores the value and raises a change notification on every
        /// assignment, even when the value has not changed.
        /// </summary>
        public bool IsDuplicate
        {
            get => _isDuplicate;
            set
            {
                _isDuplicate = value;
                OnPropertyChanged(nameof(IsDuplicate));
            }
        }
        public bool IsShared
        {
            get => _isShared;
            set
            {
                _isShared = value;
                OnPropertyChanged(nameof(IsShared));
            }
        }
        public bool IsInternal
        {
            get => _isInternal;
            set
            {
                _isInternal = value;
                OnPropertyChanged(nameof(IsInternal));
            }
        }
        public bool IsGroup
        {
            get => _isGroup;
            set
            {
                _isGroup = value;
                OnPropertyChanged(nameof(IsGroup));

            }
        }
        /// <summary>
        /// Set by GetRhinoUnit when a file is opened; its value follows the unit system read from
        /// the file.
        /// </summary>
        public RhinoUnitInstance RhinoUnit
        {
            get => _rhinoUnit;
            set
            {
                _rhinoUnit = value;
                OnPropertyChanged(nameof(RhinoUnit));
            }
        }
        /// <summary>
        /// The three width properties hold 0 or 50 when changed through the HideShow handlers.
        /// </summary>
        public int NameWidth
        {
            get => _NameWidth;
            set
            {
                _NameWidth = value;
                OnPropertyChanged(nameof(NameWidth));
            }
        }
        public int LayerWidth
        {
            get => _LayerWidth;
            set
            {
                _LayerWidth = value;
                OnPropertyChanged(nameof(LayerWidth));
            }
        }
        public int CategoryWidth
        {
            get => _CategoryWidth;
            set
            {
                _CategoryWidth = value;
                OnPropertyChanged(nameof(CategoryWidth));
            }
        }


        /// <summary>
        /// Shows the block selection panel at a width of 500 and hides the button that opens it.
        /// </summary>
        private void ShowListMet(object obj)
        {
            
            SelectBlocksVisibility = Visibility.Visible;
            ShowButtonVisibility = Visibility.Collapsed;
            SelectBlockWidth = 500;
            OnPropertyChanged(nameof(SelectBlockWidth));
        }
        /// <summary>
        /// Starts an existing live group that has not started yet, then acts on StartMode. Start
        /// begins the preview, RestartMaterials also calls ChangePreview after it, and
        /// RestartAddNew does nothing here.
        /// </summary>
        private void Restart(object obj)
        {
            var startMode = IoCContainer.ResolveMain<ICurrentState>().StartMode;
            if (_transactionGroup != null && _transactionGroup.IsValidObject)
                if (!_transactionGroup.HasStarted())
                    _transactionGroup.Start("Insert Data");

            
            switch (startMode)
            {
                case StartMode.Start:
                {
                    StartAction();
                    break;
                }

                case StartMode.RestartMaterials:
                {
                    StartAction();
                    ChangePreview();
                    break;
                }

                case StartMode.RestartAddNew:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the objects that belong to the file path shown in the control's text box,
        /// passing true as the third argument.
        /// </summary>
        public void Delete(object obj, RhinoFileControl usercontrol)
        {
            RemoveRhinoObjects(usercontrol.rhinoFilePath.Text, obj, true);
        }

        /// <summary>
        /// StartTransactionGroup comes first, so the preview set up here runs inside the group.
        /// SelectedDisplayStyleItem must be non-null, or reading its DisplayStyle throws.
        /// </summary>
        private void StartAction()
        {
            StartTransactionGroup();
            PreviewControl = _previewCreator.Init(_uiApp);
            _previewCreator.SetCurrentDisplayStyle(SelectedDisplayStyleItem.DisplayStyle);

            _uiApp.ActiveUIDocument.RefreshActiveView();
        }

        private void StopAction()
        {
            StopTransactionGroup();
        }
        /// <summary>
        /// Opens the material browser with the shared external event first and only then raises
        /// CloseWindowEvent, if anyone is subscribed, to close the window.
        /// </summary>
        private void PrepareToRestart()
        {
            ExternalEvent exEvent = IoCContainer.ResolveMain<IReturnEvent>().GetInstance();
            MaterialBrowserManager.OpenMaterialBrowser(_uiApp, exEvent);
            CloseWindowEvent?.Invoke();
        }
        #endregion
        #region ICommands

        #region MaterialsRegion

        /// <summary>
        /// Ok and Cancel receive the view as ICloseable, so the handlers can close the window
        /// without depending on its concrete type.
        /// </summary>
        public RelayCommand<ICloseable> OkCommand
        {
            get { return new RelayCommand<ICloseable>(Ok); }
        }
        public RelayCommand<ICloseable> CancelCommand
        {
            get { return new RelayCommand<ICloseable>(Cancel); }
        }

        #endregion

        #endregion
    }
}
