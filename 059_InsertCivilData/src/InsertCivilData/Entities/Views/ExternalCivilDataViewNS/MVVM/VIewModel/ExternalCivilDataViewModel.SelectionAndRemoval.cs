/*
 * Selects imported Rhino objects' Revit elements, deletes one imported file's elements and groups
 * from the Revit document, and gathers the import settings before the material browser opens.
 * RemoveRhinoObjects reads the layer tree for a file, removes that file's control from the window,
 * then deletes matching groups and shapes in one transaction. SelectMaterial copies the
 * settings-window state and the file controls into WindowsData, detaches the controls and builds
 * geometry snapshots for their objects. It then closes the windows and opens the material browser
 * in RestartMaterials mode. The members share _doc, _uiApp, FilePath, IsRemoveAvailable, IsRestart
 * and WindowsData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Entities.ReturnEventNS;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.IoC;
using MaterialBrowser.Commands;
using Newtonsoft.Json;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using static RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.LayerTreeHelper;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// ExternalCivilDataView.xaml için View Model'i
    /// </summary>
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gathers the Shapes ids of every object into one list and makes that the active
        /// selection; objects with null or empty Shapes add nothing, and a null or empty Elements
        /// list leaves the selection untouched.
        /// </summary>
        public void SelectElements(List<RhinoObject> Elements)
        {
            if (Elements != null && Elements.Count > 0)
            {
                List<ElementId> elementIds = new List<ElementId>();

                foreach (var item in Elements)
                {
                    if (item.Shapes != null && item.Shapes.Count > 0)
                    {
                        elementIds.AddRange(item.Shapes);
                    }
                }

                // If no object had shapes, an empty list is passed here, which clears the current
                // selection.
                _uiApp.ActiveUIDocument.Selection.SetElementIds(elementIds);
            }
        }

        /// <summary>
        /// Returns the layer list read for filename before anything is deleted; obj must be a
        /// Window, because the cast below throws otherwise.
        /// </summary>
        private List<LayerElement> RemoveRhinoObjects(string filename, object obj, bool IsRemoveAll = true)
        {

            Window win = (Window)obj;
            var layersList = GetLayersFromDatagrid(obj, filename);
            // Flattens the layer tree into the RhinoObjects whose Shapes ids drive the deletions
            // below.
            var Objects = LayerTreeHelper.GetRhinoObjectsFromTree(layersList);
            ListView myListView = (ListView)win.FindName("rhinoFilesListView");

            RhinoFileControl nameFileControl = null;

            // Takes the first control whose path text equals filename; later matches are ignored.
            foreach (RhinoFileControl item in myListView.Items)
            {
                if (!string.IsNullOrEmpty(item.rhinoFilePath.Text) && item.rhinoFilePath.Text.ToString() == filename)
                {
                    nameFileControl = item;
                    break;
                }
            }

            myListView.Items.Remove(nameFileControl);

            FilePath = string.Empty;

            // Raises the change notification so bindings to FilePath show the cleared value.
            OnPropertyChanged("FilePath");

            // The transaction is opened by hand rather than in a using block, because the
            // IsRemoveAll branch commits it and starts it again before the final Commit.
            Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(_doc, "Delete elements");
            tr.Start();

            using (FilteredElementCollector groupCollector = new FilteredElementCollector(_doc))
            {
                var groups = groupCollector.OfClass(typeof(Autodesk.Revit.DB.Group)).Cast<Autodesk.Revit.DB.Group>().ToList();

                foreach (var group in groups)
                {
                    // Copies the member ids into a list so Contains can be checked for each shape
                    // of each object.
                    List<ElementId> groupMembersId = group.GetMemberIds().ToList();

                    foreach (var obje in Objects)
                    {
                        // A group is handled once, for the first object owning any of its members;
                        // the break below stops the check of the remaining objects.
                        if (obje.Shapes.Where(x => groupMembersId.Contains(x)).Count() > 0)
                        {
                            FamilyInstance referencePoint = Utilities.GetGroupReferencePoint(group);

                            // Members are ungrouped before the group is deleted, so deleting the
                            // group does not also delete its member elements; the type id and the
                            // similar groups are read first while the group is still valid.
                            ElementId groupTypeId = group.GroupType.Id;
                            Utilities.GetSimilarGroups(group);

                            group.UngroupMembers();

                            if (group.IsValidObject)
                            {
                                _doc.Delete(group.Id);
                            }

                            // The group type is deleted only when its id is valid and either
                            // IsRemoveAll is set or the group list is empty.
                            if ((groupTypeId != null && groupTypeId != ElementId.InvalidElementId && groups.Count == 0) || (IsRemoveAll && groupTypeId != null && groupTypeId != ElementId.InvalidElementId))
                            {
                                // Both the group and its type are checked for validity before the
                                // type is deleted.
                                if (group.IsValidObject)
                                {
                                    if (group.GroupType.IsValidObject)
                                    {
                                        _doc.Delete(groupTypeId);
                                    }
                                }
                            }

                            // The reference point instance found before ungrouping is deleted as
                            // well.
                            if (referencePoint != null)
                            {
                                _doc.Delete(referencePoint.Id);
                            }

                            break;
                        }
                    }

                }


                foreach (var obje in Objects)
                {
                    // Shapes are deleted only while IsRemoveAvailable is false and the object's
                    // first shape still resolves to an element; objects with IsEnabled false keep
                    // their shapes.
                    if (obje.Shapes != null && obje.Shapes.Count > 0 && !IsRemoveAvailable)
                    {
                        Element element = _doc.GetElement(obje.Shapes.FirstOrDefault());
                        if (element != null)
                        {
                            if (obje.IsEnabled)
                            {
                                // Doc is set before SetHostId and SetLocations run, so they act on
                                // this document while the shapes still exist.
                                obje.Doc = _doc;
                                obje.SetHostId();
                                obje.SetLocations();

                                foreach (var shape in obje.Shapes)
                                {
                                    // An exception from deleting one shape is swallowed, so the
                                    // remaining shapes are still deleted.
                                    try
                                    {
                                        _doc.Delete(shape);
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
                // Regenerates so the document reflects the deletions before the data is stored and
                // the transaction is committed.
                _doc.Regenerate();
            }

            // With IsRemoveAll, the layers left in every datagrid (filename null) are stored, the
            // transaction is committed, RestoreElements runs outside it, and it is restarted so
            // the Commit below has an open transaction.
            if (IsRemoveAll)
            {
                var RemainedObject = GetLayersFromDatagrid(obj, null);
                Utilities.StoreObjectsToDataStorage(_doc, RemainedObject);
                tr.Commit();
                RestoreElements(obj);
                tr.Start();
            }

            tr.Commit();
            return layersList;
        }

        /// <summary>
        /// Modelden uygulanacak material seçildiğinde ilgili parametleri saklar.
        /// </summary>
        /// <param name="obj">Hangi windowdan gönderildiği</param>
        public void SelectMaterial(ICloseable obj)
        {
            ImportRhinoSettingsWindow importRhinoSettingsWindow = null;
            CreateNewFamilyWindow createNewFamilyWindow = null;
            RhinoStuffWindow rhinoStuffWindow = null;

            // From the settings window, the new-family flag is cleared and its material and
            // line-style mappings are copied.
            if (obj is ImportRhinoSettingsWindow)
            {
                importRhinoSettingsWindow = (ImportRhinoSettingsWindow)obj;
                WindowsData.IsNewFamilyWindowOpen = false;
                /*Materyal için toplanan dataları burada eski windowdan alınıp yeni windowa aktarılıyor*/
                WindowsData.RhinoRevitMaterialsList = importRhinoSettingsWindow.dgRhinoRevitMaterials.Items.Cast<RhinoStyle>().ToList();
                WindowsData.RhinoRevitLineStylesList = importRhinoSettingsWindow.dgRhinoRevitLineStyles.Items.Cast<RhinoStyle>().ToList();
            }


            // From the new-family window, its own mappings, family name, category and material are
            // stored, and its parent is used as the settings window.
            if (obj is CreateNewFamilyWindow)
            {
                createNewFamilyWindow = (CreateNewFamilyWindow)obj;
                WindowsData.RhinoRevitMaterialsList = createNewFamilyWindow.dgRhinoRevitMaterials.Items.Cast<RhinoStyle>().ToList();
                WindowsData.RhinoRevitLineStylesList = createNewFamilyWindow.dgRhinoRevitLineStyles.Items.Cast<RhinoStyle>().ToList();
                importRhinoSettingsWindow = (ImportRhinoSettingsWindow)createNewFamilyWindow._parent;
                WindowsData.IsNewFamilyWindowOpen = true;
                WindowsData.NewFamilyName = createNewFamilyWindow.FamilyNameTextBox.Text;
                WindowsData.NewFamilyCategoryName = ((CategoryInstance)createNewFamilyWindow.CategoryCombobox.SelectedItem).Name;
                WindowsData.NewFAmilyAppliedMaterialName = createNewFamilyWindow.AppliedMaterialsCombobox.SelectedItem.ToString();
            }

            // Everything from here reads importRhinoSettingsWindow, so obj is expected to be one
            // of the two window types handled above.
            WindowsData.RhinoObjects = importRhinoSettingsWindow.GetSelectRhinoObjet();
            // Comparing IsChecked with true turns an unset (null) check box into false.
            WindowsData.IsImportAsCategoryChecked = importRhinoSettingsWindow.importAsCategoryRB.IsChecked == true;
            WindowsData.IsimportAsFamilyChecked = importRhinoSettingsWindow.importAsFamily.IsChecked == true;
            WindowsData.IsDuplicateChecked = importRhinoSettingsWindow.IsDuplicateCheckBox.IsChecked == true;
            WindowsData.SelectedCategoryName = ((CategoryInstance)importRhinoSettingsWindow.CategoryCombobox.SelectedItem).Name;
            WindowsData.AppliedMaterialName = importRhinoSettingsWindow.AppliedMaterialsCombobox.SelectedItem.ToString();

            // The topo type name is set only when a type is selected; otherwise WindowsData keeps
            // its earlier value.
            if (importRhinoSettingsWindow.TopoSolidTypeCombobox.SelectedItem != null)
            {
                WindowsData.TopoTypeName = ((RevitTypeInstance)importRhinoSettingsWindow.TopoSolidTypeCombobox.SelectedItem).Name;
            }

            WindowsData.ApplySystemFamily = importRhinoSettingsWindow.ApplySystemFamilyCheckBox.IsChecked == true;

            // The family chooser is taken as the first child of dpForFamily and must be a
            // GroupedRevitCmb, or the cast throws.
            var selectedElement = (GroupedCmbForRevitFamilies.GroupedRevitCmb)importRhinoSettingsWindow.dpForFamily.Children[0];
            WindowsData.SelectedFamilyInstance = selectedElement.GetSelectedItemId().Value;

            // The settings window's parent is the window holding the Rhino file list.
            rhinoStuffWindow = (RhinoStuffWindow)importRhinoSettingsWindow._parent;
            /*Bu controller datagridleri atıyor. daha sonra bunu tekrar windowa aktarıcaz*/
            if (WindowsData.RhinoControls == null)
            {
                WindowsData.RhinoControls = new List<RhinoFileControl>();
            }
            else
            {
                WindowsData.RhinoControls.Clear();
            }
            List<UIElement> list = new List<UIElement>();

            // Controls are copied to a separate list first, because removing items from the
            // ItemCollection while enumerating it throws.
            foreach (var rhinoControl in rhinoStuffWindow.rhinoFilesListView.Items)
            {
                list.Add((UIElement)rhinoControl);
                WindowsData.RhinoControls.Add(((RhinoFileControl)rhinoControl));
            }

            foreach (var rhinoControl in list)
            {
                // The controls are detached from the list view so they can be shown again in
                // another window.
                rhinoStuffWindow.rhinoFilesListView.Items.Remove(rhinoControl);
            }

            IsRestart = true;

            try
            {
                foreach (RhinoFileControl control in WindowsData.RhinoControls)
                {
                    List<LayerElement> layersList = control.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                    List<RhinoObject> objects = LayerTreeHelper.GetRhinoObjectsFromTree(layersList);

                    foreach (var ob in objects)
                    {
                        ob.Doc = _doc;
                        // A geometry snapshot is built only when missing: one ShapeGeom per shape
                        // id, holding that shape's geometry objects.
                        if (ob.GeomObjects == null || ob.GeomObjects.Count == 0)
                        {
                            ob.GeomObjects = new List<ShapeGeom>();
                            foreach (var shapeId in ob.Shapes)
                            {
                                var shapeGeom = new ShapeGeom();
                                shapeGeom.ShapeId = shapeId;
                                shapeGeom.GeometryObjects = Utilities.GetGeometryObjects(shapeId);
                                ob.GeomObjects.Add(shapeGeom);
                            }
                        }
                    }

                    // Binding the grid to layersList makes it show the same objects whose
                    // GeomObjects were just filled; Refresh and UpdateLayout redraw it at once.
                    control.RhinoObjectsDatagrid.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding
                    {
                        Source = layersList,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });

                    ((CollectionView)control.RhinoObjectsDatagrid.Items).Refresh();
                    control.RhinoObjectsDatagrid.UpdateLayout();
                }
            }
            catch (Exception)
            {
                // If preparing any control fails, the file controls are put back in the list view
                // and the method returns with the windows still open.
                foreach (var rhinoControl in list)
                {
                    // Each detached control is added back, so the file list looks as it did
                    // before.
                    rhinoStuffWindow.rhinoFilesListView.Items.Add(rhinoControl);
                }
                return;
            }

            // The workset and comment dictionaries are stored in WindowsData.
            WindowsData.WorksetFilesDictionary = WorksetFilesDictionary;
            WindowsData.CommentFilesDictionary = CommentFilesDictionary;
            rhinoStuffWindow.Close();
            // The start mode is set before the browser opens, with the return event instance
            // passed to it.
            IoCContainer.ResolveMain<ICurrentState>().StartMode = Common.StartMode.RestartMaterials;
            var ee = IoCContainer.ResolveMain<IReturnEvent>().GetInstance();
            MaterialBrowserManager.OpenMaterialBrowser(_uiApp, ee);
            // CloseWindowEvent is raised only if it has subscribers; the new-family window, when
            // used, closes before the settings window.
            CloseWindowEvent?.Invoke();
            if (createNewFamilyWindow != null)
            {
                createNewFamilyWindow.Close();
            }
            importRhinoSettingsWindow.Close();
        }
    }
}
