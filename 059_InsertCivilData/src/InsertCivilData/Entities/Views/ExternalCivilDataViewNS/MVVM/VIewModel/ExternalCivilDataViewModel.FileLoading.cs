/*
 * Loads a Rhino 3dm file into the open Revit document and shows the result as a layer tree in a
 * new RhinoFileControl in the window's file list. If the same path was loaded before, the earlier
 * load is removed first. ShowAddCivilDataWindow drives a load: it runs the add-file dialog,
 * gathers the checked layer ids from LayerItems (filled when RhinoFilePath is set) and calls
 * LoadRhinoFile. The Revit element ids of the loaded shapes are collected in ItemsForView, which
 * ChangePreview passes to the preview creator; SetVisibility and ChangeElementsPreview rebuild
 * that list from a grid's rows, keeping only visible objects. The remaining members are notifying
 * properties and name lookups of Revit materials, line patterns and graphics styles.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using Microsoft.Win32;
using Rhino.FileIO;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls.Controls.Data;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Converts one file and returns the control that shows it; the control is already added to
        /// the window's list before returning. A visible control showing the same path counts as a
        /// reload, so its groups and shapes are deleted and the control is removed before the new
        /// conversion runs.
        /// </summary>
        private RhinoFileControl LoadRhinoFile(string filepath, object obj,
            List<RhinoObject> RhinoObjectsForReload, bool isShared, List<Guid> SelectedLayersId)
        {
            RhinoFileName = Path.GetFileName(filepath);
            OnPropertyChanged(RhinoFileName);
            var uiApp = _uiApp.ActiveUIDocument;



            // obj must be the RhinoStuffWindow; any other type throws InvalidCastException here.
            RhinoStuffWindow window = (RhinoStuffWindow)obj;

            RhinoToRevitConverter rhinoToRevitConverter = new RhinoToRevitConverter(_doc);


            RhinoFileControl RhinoFileControlToEdit = null;
            // Удаление от уже добавленных
            ListView listview = (ListView)window.RhinoFilesStackPanel;

            string unitSystem = string.Empty;


            // Only visible controls count, and the path must match exactly as a case-sensitive
            // string. The first match wins.
            foreach (RhinoFileControl control in listview.Items)
            {
                if (control.Visibility == Visibility.Visible && control.rhinoFilePath.Text == filepath)
                {
                    RhinoFileControlToEdit = control;
                    break;
                }
            }

            // Stays empty on a first load, which makes the unit choice below fall back to "Feet"
            // when RhinoUnit is also null.
            var RhinoObjectsToDelete = new List<RhinoObject>();
            if (RhinoFileControlToEdit != null)

            {
                //получение объетов из дерева
                var rhobjs = RhinoFileControlToEdit.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                RhinoObjectsToDelete = LayerTreeHelper.GetRhinoObjectsFromTree(rhobjs);


                // Ungrouping and shape deletion share this one transaction, so they are committed
                // together.
                var transaction = new Transaction(_doc, "Удаление группы");
                transaction.Start();

                var groups = new FilteredElementCollector(_doc).OfClass((typeof(Group))).Cast<Group>().ToList();

                // A group is dissolved when any shape of any object being removed is one of its
                // members. Ungrouping first frees the members so they can be deleted one by one,
                // then the group type and its reference point are deleted. The break stops
                // checking further objects against a group that no longer exists.
                foreach (var group in groups)
                {
                    var groupMembersId = group.GetMemberIds().ToList();
                    foreach (var rhinoObj in RhinoObjectsToDelete)
                    {
                        var add = rhinoObj.Shapes.Where(x => groupMembersId.Contains(x)).Count() > 0;

                        if (add)
                        {
                            var originPoint = Utilities.GetGroupReferencePoint(group);
                            group.UngroupMembers();

                            _doc.Delete(group.GroupType.Id);
                            if (originPoint != null)
                            {
                                _doc.Delete(originPoint.Id);
                            }
                            break;
                        }
                    }
                }

                // Runs after the groups are gone, deleting every shape id of every old object.
                foreach (var objToDelete in RhinoObjectsToDelete)
                {
                    foreach (var shape in objToDelete.Shapes)
                    {
                        _doc.Delete(shape);
                    }
                }
                transaction.Commit();
                // The new control is added later with Items.Add, so a reloaded file moves to the
                // end of the list.
                listview.Items.Remove(RhinoFileControlToEdit);
            }


            // Unit order: RhinoUnit if set, else the first old object's UnitSystem, else "Feet".
            // For example, a reload with no RhinoUnit keeps the unit of the earlier load, while a
            // first load with no RhinoUnit uses "Feet".
            if (RhinoUnit != null)
            {
                unitSystem = RhinoUnit.Name;
            }
            else
            {
                if (RhinoObjectsToDelete.Count > 0)
                {
                    unitSystem = RhinoObjectsToDelete.FirstOrDefault().UnitSystem;
                }


                else
                {
                    unitSystem = "Feet";
                }
            }





            // SelectedLevel must be set; the cast yields null if the element is not a Level.
            var level = _doc.GetElement(SelectedLevel.ElementId) as Level;


            // RhinoObjectsForReload and SelectedLayersId are passed through unchanged. When the
            // dialog has no layer tree, both are null.
            var layertreeViewObjects = rhinoToRevitConverter
                                 .ConvertRhinoObjectToRevit
                                 (filepath, unitSystem, level, RhinoObjectsForReload, isShared, CategoriesForGrid, SelectedLayersId);
            List<RhinoObject> rhinoObjects = new List<RhinoObject>();
            rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layertreeViewObjects);

            // Every flattened object gets the coordinate mode the user chose, and the view-model
            // reads it back further down.
            foreach (var rhObj in rhinoObjects)
            {
                rhObj.IsSharedCoordinate = isShared;
            }

            RhinoFileControl rhinoFileControl = new RhinoFileControl(_doc);

            rhinoFileControl.rhinoFilePath.Text = filepath;
            rhinoFileControl.rhinoFilePathToolTip.Text = filepath;
            rhinoFileControl.rhinoFileNameTextBlock.Text = Path.GetFileName(filepath);




            // свойство Visibility трубопроводов не заполняется
            // для этого нужно обойти дерево и поставить Visibility = true
            foreach (var element in layertreeViewObjects)
            {
                element.IsVisible = true;
            }


            // CalculateOffset runs here on the top-level tree elements only, unlike
            // CaculateAllOffsets, which recurses into children.
            foreach (var element in layertreeViewObjects)
            {
                element.CalculateOffset();
            }


            var viewList = new List<LayerElement>();

            // viewList is passed by ref to SetData for each top-level element, and the grid binds
            // to the resulting list below.
            foreach (LayerElement l in layertreeViewObjects)
            {
                SetData(l, ref viewList);
            }


            var grid = rhinoFileControl.RhinoObjectsDatagrid;

            // добавляем новый элемент в схему

            window.RhinoFilesStackPanel.Items.Add(rhinoFileControl);
            // The grid binds to a new ObservableCollection built from viewList. Refresh and
            // UpdateLayout make the grid redraw right away.
            var source = new ObservableCollection<LayerElement>(viewList);
            grid.SetBinding(ItemsControl.ItemsSourceProperty,
                            new System.Windows.Data.Binding { Source = source, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            grid.Items.Refresh();
            grid.UpdateLayout();


            // Reset so the preview shows only this file's shapes, not those of files loaded
            // earlier.
            ItemsForView = new List<ElementId>();





            List<ElementId> revitItems = new List<ElementId>();

            foreach (var rhObj in rhinoObjects)
            {
                if (rhObj.Shapes != null && rhObj.Shapes.Count > 0)
                {
                    ItemsForView.AddRange(rhObj.Shapes);
                    revitItems.AddRange(rhObj.Shapes);
                }

            }

            //записываем точку начала координат
            Transaction t = new Transaction(_doc, "Загрузка Rhino");
            // The transaction wraps only the central-point calculation. With no shapes it is
            // rolled back, so no origin is set and nothing is committed.
            t.Start();

            if (revitItems.Count == 0)
            {
                t.RollBack();
            }

            else
            {
                // One point is computed from all shapes of this file and shared by every object,
                // so all objects of a file use the same origin.
                var centralPoint = Utilities.GetRhinoCentralPoint(revitItems);
                foreach (var rhObj in rhinoObjects)
                {
                    rhObj.OriginPoint = centralPoint;
                }
                t.Commit();
            }




            // With at least one object this equals isShared, because every object was stamped with
            // it above.
            if (rhinoObjects.Count > 0) { IsSharedCoordinate = rhinoObjects.FirstOrDefault().IsSharedCoordinate; }


            // The group menu label follows the view-model's IsGroup state at load time.
            if (IsGroup) { rhinoFileControl.GroupMenu.Header = Dictionary.menuUngroup; }
            else { rhinoFileControl.GroupMenu.Header = Dictionary.menuGroup; }


            if (IsWorkSetsEnabled) { rhinoFileControl.SetGroupWorksetMenu.IsEnabled = true; }
            else { rhinoFileControl.SetGroupWorksetMenu.IsEnabled = false; }


            // RevitVersion is converted to an integer: a non-numeric string throws
            // FormatException, and null converts to 0, which collapses the menu. For example,
            // "2023" shows the group-parameters menu and "2022" hides it.
            if (Convert.ToInt32(RevitVersion) > 2022)
            {
                rhinoFileControl.SetGroupParametersMenu.Visibility = Visibility.Visible;
            }

            else
            {
                rhinoFileControl.SetGroupParametersMenu.Visibility = Visibility.Collapsed;
            }

            ChangePreview();



            // The FilePath setter checks that the file exists and adds the error marker if it does
            // not.
            FilePath = filepath;
            OnPropertyChanged(nameof(FilePath));
            IsButtonsAvailable = true;
            OnPropertyChanged(nameof(IsButtonsAvailable));


            return rhinoFileControl;
        }


        /// <summary>
        /// Depth-first walk that computes a parent's offset before its children's offsets.
        /// </summary>
        private void CaculateAllOffsets(LayerElement layerElement)
        {
            layerElement.CalculateOffset();

            foreach (LayerElement itemElement in layerElement.Items)
            {
                CaculateAllOffsets(itemElement);
            }
        }

        /// <summary>
        /// obj is used as the dialog owner and then passed to LoadRhinoFile, so it must be a
        /// RhinoStuffWindow.
        /// </summary>
        private void ShowAddCivilDataWindow(object obj)
        {
            AddRhinoFileWindow addFileWindow = new AddRhinoFileWindow((Window)obj);


            // Each time the dialog opens it starts with internal coordinates selected.
            addFileWindow.SharedRadioButton.IsChecked = false;
            addFileWindow.InternalRadioButton.IsChecked = true;


            // Sharing this view-model lets the dialog bind to RhinoFilePath, LayerItems and the
            // other properties directly.
            addFileWindow.DataContext = this;

            var dialogresult = addFileWindow.ShowDialog();

            // A closed dialog or a false or null result loads nothing.
            if (dialogresult.GetValueOrDefault())
            {
                var selectedLayersId = new List<Guid>();
                // Casting bool? to bool throws if IsChecked is null.
                bool isShared = (bool)addFileWindow.SharedRadioButton.IsChecked;


                // The layer picker opens only when the selected combo item's text equals
                // Dictionary.filterLayers. Its result is not read; its check boxes edit the same
                // LayerItems through the shared DataContext.
                if (addFileWindow.RhinoLayersCombobox.SelectedItem != null && ((ComboBoxItem)(addFileWindow.RhinoLayersCombobox.SelectedItem)).Content.ToString() == Dictionary.filterLayers)
                {
                    RhinoSelectLayersWindow selectTargetWindow = new RhinoSelectLayersWindow();
                    selectTargetWindow.DataContext = addFileWindow.DataContext;
                    selectTargetWindow.ShowDialog();
                }



                // With no layer tree (for example, the path did not exist when it was set), the
                // whole file is loaded with a null layer filter.
                if (LayerItems.Count == 0)
                {
                    LoadRhinoFile(RhinoFilePath, obj, null, isShared, null);
                }
                else
                {
                    // Walks the tree to at most eight levels, so deeper layers are never
                    // collected. Each checked node is added on its own: with root A and child B
                    // both checked, the list is [A.LayerId, B.LayerId]. Unchecked and
                    // indeterminate (null) boxes are skipped. If nothing is checked, an empty
                    // list, not null, is passed.
                    foreach (var layer1 in LayerItems)
                    {
                        var al = layer1.IsChecked;
                        if (al.GetValueOrDefault())
                        {
                            selectedLayersId.Add(layer1.Entity.LayerId);
                        }

                        foreach (var layer2 in layer1.Children)
                        {
                            var al2 = layer2.IsChecked;
                            if (al2.GetValueOrDefault())
                            {
                                selectedLayersId.Add(layer2.Entity.LayerId);
                            }

                            foreach (var layer3 in layer2.Children)
                            {
                                var al3 = layer3.IsChecked;
                                if (al3.GetValueOrDefault())
                                {
                                    selectedLayersId.Add(layer3.Entity.LayerId);
                                }



                                foreach (var layer4 in layer3.Children)
                                {
                                    var al4 = layer4.IsChecked;
                                    if (al4.GetValueOrDefault())
                                    {
                                        selectedLayersId.Add(layer4.Entity.LayerId);
                                    }



                                    foreach (var layer5 in layer4.Children)
                                    {
                                        var al5 = layer5.IsChecked;
                                        if (al5.GetValueOrDefault())
                                        {
                                            selectedLayersId.Add(layer5.Entity.LayerId);
                                        }


                                        foreach (var layer6 in layer5.Children)
                                        {
                                            var al6 = layer6.IsChecked;
                                            if (al6.GetValueOrDefault())
                                            {
                                                selectedLayersId.Add(layer6.Entity.LayerId);
                                            }

                                            foreach (var layer7 in layer6.Children)
                                            {
                                                var al7 = layer7.IsChecked;
                                                if (al7.GetValueOrDefault())
                                                {
                                                    selectedLayersId.Add(layer7.Entity.LayerId);
                                                }


                                                foreach (var layer8 in layer7.Children)
                                                {
                                                    var al8 = layer8.IsChecked;
                                                    if (al8.GetValueOrDefault())
                                                    {
                                                        selectedLayersId.Add(layer8.Entity.LayerId);
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                        }
                    }

                    // The returned control is not needed here because LoadRhinoFile has already
                    // added it to the window.
                    LoadRhinoFile(RhinoFilePath, obj, null, isShared, selectedLayersId);
                }
            }
        }


        /// <summary>
        /// Rebuilds the preview from a grid whose ItemsSource holds LayerElement rows. Only objects
        /// marked visible that have at least one shape contribute ids.
        /// </summary>
        public void SetVisibility(DataGrid datagrid)
        {
            List<RhinoObject> rhinoObjects = new List<RhinoObject>();

            List<LayerElement> viewLayerElements = datagrid.ItemsSource.Cast<LayerElement>().ToList();
            rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(viewLayerElements);


            if (rhinoObjects != null)
            {
                ItemsForView = new List<ElementId>();

                foreach (var rhObj in rhinoObjects)
                {
                    if (rhObj.Visisbility == true && rhObj.Shapes != null && rhObj.Shapes.Count > 0)
                    {
                        ItemsForView.AddRange(rhObj.Shapes);
                    }

                }


                ChangePreview();

            }


        }

        /// <summary>
        /// Wraps every Level in the document in a LevelElement, in collector order. The flag
        /// argument is not read.
        /// </summary>
        private List<LevelElement> CollectLevels(bool isSurfaceAreaEnabled)
        {
            List<LevelElement> levels = new List<LevelElement>();

            levels.AddRange(new FilteredElementCollector(_doc)
                .OfClass(typeof(Level))
                .Cast<Level>()
                .Select(level => new LevelElement(level))
                .ToList());
            return levels;
        }



        /// <summary>
        /// Unlike SetVisibility, this takes each row's RhinoObject directly instead of walking the
        /// layer tree.
        /// </summary>
        public void ChangeElementsPreview(DataGrid datagrid)
        {
            List<RhinoObject> rhinoObjects = new List<RhinoObject>();

            rhinoObjects = datagrid.ItemsSource
                .Cast<LayerElement>()
                .Select(x => x.RhinoObject)
                .ToList();

            // FilePath is read from the first object only when the grid has rows.
            if (rhinoObjects.Count > 0) FilePath = rhinoObjects.FirstOrDefault().FilePath;
            // Raised even when the grid is empty and FilePath is unchanged.
            OnPropertyChanged(nameof(FilePath));
            IsButtonsAvailable = true;
            OnPropertyChanged(nameof(IsButtonsAvailable));




            // An empty grid leaves ItemsForView and the preview unchanged.
            if (rhinoObjects != null && rhinoObjects.Count > 0)
            {
                ItemsForView = new List<ElementId>();

                foreach (var rhObj in rhinoObjects)
                {
                    if (rhObj.Visisbility == true)
                    {
                        if (rhObj.Shapes != null && rhObj.Shapes.Count > 0)
                        {
                            ItemsForView.AddRange(rhObj.Shapes);
                        }
                    }


                }

                ChangePreview();

                // Setting FilePath again runs the file-existence check and the background-colour
                // update once more.
                FilePath = rhinoObjects.FirstOrDefault().FilePath;
                OnPropertyChanged(nameof(FilePath));
            }
        }


        /// <summary>
        /// Null before any load has happened, so there is nothing to hand to the preview creator
        /// yet.
        /// </summary>
        private void ChangePreview()
        {
            if (ItemsForView == null)
            {

                return;
            }
            _previewCreator.SetVisibleElementIds(ItemsForView);
        }

        /// <summary>
        /// Each of the following setters stores the value and raises PropertyChanged with its own
        /// property name so bound controls refresh.
        /// </summary>
        public List<InstanceProperty> InstancesParametersList
        {
            get { return _instancesParametersList; }
            set
            {
                _instancesParametersList = value;
                OnPropertyChanged(nameof(InstancesParametersList));
            }
        }


        public List<RhinoStyle> RhinoRevitMaterials
        {
            get { return _rhinoRevitMaterials; }
            set
            {
                _rhinoRevitMaterials = value;
                OnPropertyChanged(nameof(RhinoRevitMaterials));
            }
        }
        public List<RhinoStyle> RhinoRevitLineStyles
        {
            get
            {
                return _rhinoRevitLineStyles;
            }
            set
            {
                _rhinoRevitLineStyles = value;
                OnPropertyChanged(nameof(RhinoRevitLineStyles));
            }
        }



        public UserControl PreviewControl
        {
            get { return _previewControl; }
            set
            {
                _previewControl = value;
                OnPropertyChanged(nameof(PreviewControl));
            }
        }

        /// <summary>
        /// The stored value is marked when the file is missing. For example, a missing "C:\x\a.3dm"
        /// is stored as "C:\x\a.3dm (ОШИБКА)" with InvalidBrush, while FileName becomes "a.3dm",
        /// taken from the unmarked value. A null value is stored as the marker text alone.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                bool isValid = System.IO.File.Exists(value);
                string message = isValid ? string.Empty : " (ОШИБКА)";
                FileName = System.IO.Path.GetFileName(value);
                OnPropertyChanged(nameof(FileName));
                _filePath = value + message;

                FilePathBackgroundColor = isValid ? Data.ValidBrush : Data.InvalidBrush;

                OnPropertyChanged(nameof(FilePath));
            }
        }

        public RhinoObject SelectedRhinoObject
        {
            get => _selectedRhinoObject;
            set
            {
                _selectedRhinoObject = value;
                OnPropertyChanged(nameof(SelectedRhinoObject));
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        /// <summary>
        /// When the file exists, the setter reads the whole 3dm model on every assignment, stores
        /// it in RhinoModel and replaces LayerItems with its layer tree. A missing file leaves the
        /// previous model and tree in place.
        /// </summary>
        public string RhinoFilePath
        {
            get => _rhinoFilePath;
            set
            {
                _rhinoFilePath = value;
                var isValid = File.Exists(value);

                if (isValid == true)
                {
                    var model = File3dm.Read(RhinoFilePath);
                    RhinoModel = model;

                    var newItems = LayerTreeHelper.GetAllLayersFromRhino(model);

                    LayerItems = new ObservableCollection<TreeItem>(newItems);
                }
                OnPropertyChanged(nameof(RhinoFilePath));
            }
        }

        public SolidColorBrush FilePathBackgroundColor
        {
            get => _filePathBackgroundColor;
            set
            {
                _filePathBackgroundColor = value;
                OnPropertyChanged(nameof(FilePathBackgroundColor));
            }
        }


        /// <summary>
        /// Disposes the preview. The transaction group is committed only in restart mode and only
        /// if it has started; otherwise it is left untouched.
        /// </summary>
        public void OnWindowClose(object sender, EventArgs e)
        {
            _previewCreator?.Dispose();
            if (IsRestart)
            {
                if (_transactionGroup.HasStarted())
                {
                    _transactionGroup.Commit();
                    _transactionGroup.Dispose();
                }
            }

        }




        /// <summary>
        /// Returns the sentinel name for the default material, which CheckIfMaterialIsValid accepts
        /// without a lookup.
        /// </summary>
        public string DefaultMaterial()
        {

            return Dictionary.useDefaultMaterial;
        }

        /// <summary>
        /// Matches names exactly, case-sensitive, and returns the first match or null when there is
        /// none.
        /// </summary>
        public LinePatternElement FindLinePatternByName(string currentStyleName)
        {
            var LinePatterns = new FilteredElementCollector(_doc)
           .OfClass(typeof(LinePatternElement))
          .Cast<LinePatternElement>()
          .ToList();

            if (LinePatterns.Where(x => x.Name == currentStyleName) != null)
            {
                return LinePatterns.Where(x => x.Name == currentStyleName).FirstOrDefault();
            }

            else return null;
        }
        /// <summary>
        /// Same lookup rule as FindLinePatternByName, applied to graphics styles: exact,
        /// case-sensitive name, first match or null.
        /// </summary>
        public Autodesk.Revit.DB.GraphicsStyle FindGraphicStyleByName(string currentStyleName)
        {
            var GraphicStyles = new FilteredElementCollector(_doc)

           .OfClass(typeof(Autodesk.Revit.DB.GraphicsStyle))
          .Cast<Autodesk.Revit.DB.GraphicsStyle>()
          .ToList();


            if (GraphicStyles.Where(x => x.Name == currentStyleName) != null)
            {

                return GraphicStyles.Where(x => x.Name == currentStyleName).FirstOrDefault();
            }

            else return null;
        }
        /// <summary>
        /// Case-insensitive match through ToLower, so "Concrete" finds a material named "concrete";
        /// returns the first match or null.
        /// </summary>
        public Material FindMaterialByName(string currentMaterialName)
        {

            var materials = new FilteredElementCollector(_doc)
            .OfClass(typeof(Material))
            .Cast<Material>()
            .ToList();


            if (materials.Where(x => x.Name.ToLower() == currentMaterialName.ToLower()) != null)
            {

                return materials.Where(x => x.Name.ToLower() == currentMaterialName.ToLower()).FirstOrDefault();
            }

            else return null;
        }

        /// <summary>
        /// Accepts the default-material sentinel without querying the document. Any other name must
        /// match an existing Material case-insensitively, the same rule FindMaterialByName uses, so
        /// a name that passes here is also found there.
        /// </summary>
        internal bool CheckIfMaterialIsValid(string currentMaterialName)
        {
            if (currentMaterialName == Dictionary.useDefaultMaterial)
            {
                return true;
            }
            var list = new FilteredElementCollector(_doc)
            .OfClass(typeof(Material))
            .ToList();
            var lc = list.Exists(x => x.Name.ToLower() == currentMaterialName.ToLower());
            return lc;
        }
    }




}
