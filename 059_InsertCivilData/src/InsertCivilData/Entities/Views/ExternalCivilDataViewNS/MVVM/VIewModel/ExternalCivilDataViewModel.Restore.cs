/*
 * Rebuilds the Rhino import window from what the Revit document already holds. RestoreElements
 * reads the stored layer tree, relinks each Rhino object to its Revit elements inside one
 * transaction, collects group comments and worksets per file, then fills one file control per file
 * path in the window's FilesListView. GetDataGridFromControl and GetIsGroup later find those
 * controls again by the path text written during restore, and GetIsGroup reads back the menu
 * header set here. Cancel rolls back the shared transaction group and closes the window, and
 * SetData flattens a layer tree depth-first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using InsertCivilData.Entities.Views.Misc.Components;
using InsertCivilData.Services;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    partial class ExternalCivilDataViewModel : INotifyPropertyChanged

    {
        /// <summary>
        /// Expects obj to be the RhinoStuffWindow, since it is cast to that type to reach
        /// FilesListView; any exception is shown in a message box rather than rethrown.
        /// </summary>
        public void RestoreElements(object obj)
        {
            try
            {
                // Restore starts from an empty file list each time, so only the files found in the
                // document's stored data end up listed.
                LoaddedFiles = new List<string>();
                bool isGroup = false;
                ElementClassFilter filter = new ElementClassFilter(typeof(DirectShape));

                FilteredElementCollector elements = new FilteredElementCollector(_doc)
                        .WhereElementIsNotElementType()
                        .WhereElementIsViewIndependent();

                List<Element> elementList = elements
                                            .ToList();

                Utilities.GetSchemaByName(Utilities._rhinoIdStorageName);

                var rawRhinoObjects = new List<RhinoObject>();


                List<LayerElement> layerData = Utilities.GetObjectsFromDataStorage(_doc);

                // Without stored layer data, nothing in the window or document is changed.
                if (layerData == null) return;

                List<LayerElement> newList =  new List<LayerElement>();   
                newList=layerData;
             
                foreach (var itemData in newList)
                {
                    
                    // Each layer gets its own copy of the category choices, so one layer's grid
                    // selection does not alter another's list.
                    itemData.CategoriesForGrid = new ObservableCollection<CategoryInstance>(CategoriesForGrid);

                    if (!string.IsNullOrEmpty(itemData.RhinoObject.RevitCategory))
                    {
                        var selectedLayer = new List<LayerElement>() { itemData };
                        var rhinoObjectsFromTree = LayerTreeHelper.GetRhinoObjectsFromTree(selectedLayer);
                        foreach (var item in rhinoObjectsFromTree)
                        {
                            item.Doc = _doc;
                        }
                        // Example: if the objects under a layer map to "Floors" and "Walls", there
                        // are two distinct categories and the layer is shown as the custom
                        // category; a single shared category is applied by name instead.
                        var selectedCategories = rhinoObjectsFromTree.Select(x=>x.RevitCategoryForGrid).Distinct().ToList();
                        if (selectedCategories.Count > 1)
                        {
                            itemData.SetCategoryByName(CUSTOM_CATEGORY);
                        }
                        else
                        {
                            itemData.SetCategoryByName(itemData.RhinoObject.RevitCategory);
                            // When the stored category name does not match any choice, the layer
                            // is given the shared list itself and falls back to the custom
                            // category.
                            if(itemData.SelectedCategoryInstance == null)
                            {
                                itemData.CategoriesForGrid = CategoriesForGrid;
                                itemData.SetCategoryByName(CUSTOM_CATEGORY);
                            }

                        }
                    }


                }
                layerData = newList;
             
                // All Rhino objects are taken from the whole tree after the category pass, so the
                // later steps see every layer, not just those with a category.
                rawRhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layerData);


                if (rawRhinoObjects != null && rawRhinoObjects.Count() > 0)
                {
                    var converter = new RhinoToRevitConverter(_doc);


                    // Shape ids are rewritten and geometry may be restored inside this one
                    // transaction; the UI is filled only after Commit.
                    using (Transaction tx = new Transaction(_doc))
                    {
                        tx.Start("Restore elements");


                        List<Element> elementWithSchema = Utilities.GetElementWithSchema();

                        foreach (var RhinoObj in rawRhinoObjects)
                        {
                            // Restored objects start unchanged and bound to the current document,
                            // as later code reads their elements through Doc.
                            RhinoObj.IsChanged = false;
                            RhinoObj.Doc = _doc;
                            for (int i = 0; i < RhinoObj.Shapes.Count; i++)
                            {
                                var elem = _doc.GetElement(RhinoObj.Shapes[i]);

                                // A shape whose stored id no longer resolves is looked up again by
                                // its Rhino id among the elements carrying the schema, and the new
                                // id replaces the old one in Shapes.
                                if (elem == null)
                                {
                                    Element ElementById = Utilities.GetElementByRhinoId(RhinoObj.RhinoIds[i].ToString(), elementWithSchema);
                                    if (ElementById != null)
                                    {
                                        RhinoObj.Shapes[i] = ElementById.Id;
                                        elem = ElementById;
                                    }
                                }

                                // Group settings are read only from elements that sit in a valid
                                // group; ungrouped elements add nothing to the dictionaries.
                                if (elem != null && elem.GroupId != null && elem.GroupId != ElementId.InvalidElementId)
                                {
                                    var group = _doc.GetElement(elem.GroupId);
                                    if (group != null)
                                    {
                                        var comments_param = group.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        var workset_param = group.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                                        if (comments_param != null)
                                        {

                                            var groupComment = comments_param.AsString();
                                            // Only the first non-empty group comment seen for a
                                            // file path is kept, so later groups of the same file
                                            // cannot overwrite it.
                                            if (!CommentFilesDictionary.ContainsKey(RhinoObj.FilePath) && !string.IsNullOrEmpty(groupComment))
                                            {
                                                CommentFilesDictionary.Add(RhinoObj.FilePath, groupComment);
                                            }
                                        }

                                        if (workset_param != null)
                                        {
                                            // The workset parameter is read as an integer id and
                                            // resolved to a workset; a file is recorded only once
                                            // and only when that lookup succeeds.
                                            var worksetId = workset_param.AsInteger();
                                            var workset = Utilities.GetWorksetById(worksetId);
                                            if (!WorksetFilesDictionary.ContainsKey(RhinoObj.FilePath) && workset != null)
                                            {
                                                WorksetFilesDictionary.Add(RhinoObj.FilePath, workset);
                                            }
                                        }
                                    }
                                }

                            }
                            // The category is matched by name in CategoriesList; when no entry
                            // matches, buildInCategory is null and no geometry check is made.
                            var buildInCategory = CategoriesList.Where(x => x.Name == RhinoObj.RevitCategory).FirstOrDefault()?.BuildInCategory;
                            if (buildInCategory == BuiltInCategory.OST_Floors || buildInCategory == BuiltInCategory.OST_MitreDimension)
                            {
                                Utilities.CheckAndRestoreGeometry(_doc, RhinoObj);
                            }
                        }


                        tx.Commit();

                        // Each file path appears once, in the order its first object appears in
                        // rawRhinoObjects.
                        var filenames = rawRhinoObjects.Select(x => x.FilePath).Distinct().ToList();
                        LoaddedFiles.AddRange(filenames);
                        var window = (RhinoStuffWindow)obj;
                        var test = (ListView)window.FindName("FilesListView");
                        // The list is emptied before the loop, so the lookup further down can only
                        // find controls added for earlier paths in this same run.
                        test.Items.Clear();

                        foreach (var filename in filenames)
                        {
                            var rhinoFiles = new ObservableCollection<RhinoObject>();

                            var foundObjects = rawRhinoObjects.Where(x => x.FilePath == filename).ToList();
                            // When the file has no enabled object or shape, no element is looked
                            // up and the file is treated as not grouped.
                            var firstShapeId = foundObjects.Where(x => x.IsEnabled).FirstOrDefault()?.Shapes?.FirstOrDefault();
                            var element = firstShapeId != null ? _doc.GetElement(firstShapeId) : null;

                            var groupIds = new List<Guid>();

                            Group group = null;

                            if (element != null)
                            {
                                group = _doc.GetElement(element.GroupId) as Group;
                            }

                            // isGroup is set for each file from its own group state.
                            isGroup = group != null;

                            foreach (var item in foundObjects)
                            {

                                Element targetElement = null;
                                var elementIds = new List<ElementId>();
                                // A single-shape object is disabled when its element is gone; an
                                // object already disabled stays disabled, and visibility always
                                // follows IsEnabled.
                                if (item.Shapes.Count == 1)
                                {
                                    if (item.Shapes.FirstOrDefault() != null)
                                    {
                                        targetElement = _doc.GetElement(item.Shapes.FirstOrDefault());
                                    }

                                    if (targetElement == null)
                                    {
                                        item.IsEnabled = false;
                                    }
                                    if (item.IsEnabled)
                                    {


                                        item.Visisbility = true;
                                    }
                                    else
                                    {
                                        item.Visisbility = false;

                                    }
                                    groupIds.AddRange(item.RhinoIds);
                                }
                                else
                                {
                                    // For several shapes, each id whose element cannot be found is
                                    // collected; the object is kept when at least one element
                                    // remains.
                                    foreach (var shapeId in item.Shapes)
                                    {
                                        targetElement = _doc.GetElement(shapeId);
                                        if (targetElement == null)
                                        {
                                            if (targetElement == null)
                                            {
                                                elementIds.Add(shapeId);
                                            }
                                        }
                                    }

                                    // Example: with three shapes and one missing, elementIds has
                                    // one entry, so the object is enabled, shown, and left with
                                    // two shapes; with all three missing it is disabled and
                                    // hidden. This branch sets IsEnabled to true even when the
                                    // object was disabled before.
                                    if (elementIds.Count == item.Shapes.Count)
                                    {
                                        item.IsEnabled = false;
                                        item.Visisbility = false;
                                    }
                                    else
                                    {
                                        item.IsEnabled = true;
                                        item.Visisbility = true;
                                        foreach (var targetElementId in elementIds)
                                        {
                                            item.Shapes.Remove(targetElementId);
                                        }
                                    }

                                }

                            }

                            // The grid is fed from a new collection built over the full layer
                            // list, narrowed below to the layers of this file.
                            var newlayerData = new ObservableCollection<LayerElement>(layerData);
                            // Controls added for earlier files stay in the list; a new control is
                            // made only when none matches this file.
                            RhinoFileControl fileControl = null;
                            foreach (RhinoFileControl control in test.Items)
                            {
                                // Matching uses the full path text, which is the value written
                                // into rhinoFilePath when the control is created.
                                if (control.Visibility == Visibility.Visible && control.rhinoFilePath.Text == filename)
                                {
                                    fileControl = control;
                                    break;
                                }
                            }

                            if (fileControl == null)
                            {
                                // A new control shows the full path in its hidden text and tooltip
                                // and only the file name in its visible label.
                                fileControl = new RhinoFileControl(_doc)
                                {

                                };
                                test.Items.Add(fileControl);
                                fileControl.Visibility = Visibility.Visible;
                                fileControl.rhinoFilePath.Text = filename;
                                fileControl.rhinoFilePathToolTip.Text = filename;
                                fileControl.rhinoFileNameTextBlock.Text = System.IO.Path.GetFileName(filename);
                            }

                            if (fileControl != null)
                            {
                                var dataGrid = fileControl.RhinoObjectsDatagrid;
                                rhinoFiles = new ObservableCollection<RhinoObject>(foundObjects);


                                var fd = LayerTreeHelper.GetLayersByFilePath(newlayerData, filename);
                                var uif = new ObservableCollection<LayerElement>(fd);

                                // The grid's ItemsSource is bound to this file's layers rather
                                // than to foundObjects, so rhinoFiles below is used only for the
                                // restore flags and origin.
                                dataGrid.SetBinding(DataGrid.ItemsSourceProperty, new System.Windows.Data.Binding()
                                {
                                    Source = uif,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                });



                                dataGrid.Items.Refresh();
                                dataGrid.UpdateLayout();
                            }

                            if (isGroup)
                            {
                                // The header holds the action the menu offers, so a grouped file
                                // shows the ungroup entry; GetIsGroup reads this header back to
                                // recover the group state.
                                fileControl.GroupMenu.Header = Dictionary.menuUngroup;

                            }
                            else
                            {
                                fileControl.GroupMenu.Header = Dictionary.menuGroup;

                            }



                            // ItemsForView is replaced for every file and the preview is refreshed
                            // each time, so after the loop it holds only the last file's shapes.
                            ItemsForView = new List<ElementId>();


                            foreach (var item in foundObjects)
                            {
                                if (item.Shapes != null && item.Shapes.Count > 0)
                                {
                                    // Shape ids already pruned above are used, so missing elements
                                    // from multi-shape objects are not passed to the preview.
                                    ItemsForView.AddRange(item.Shapes);
                                }
                            }

                            ChangePreview();



                            foreach (var r_obj in rhinoFiles)
                            {
                                // Every object of the file is marked as restored, whether it ended
                                // up enabled or not.
                                r_obj.IsRestored = true;
                            }
                            if (rhinoFiles.Count > 0)
                            {
                                // IsSharedCoordinate is taken from the first object of each file,
                                // so after the loop it reflects the last file processed.
                                IsSharedCoordinate = rhinoFiles.FirstOrDefault().IsSharedCoordinate;
                            }

                            LocationHelper.SetOriginForDisbled(rhinoFiles.ToList());
                        }
                    }


                    // Layer visibility is set once after all files are handled, using the enabled
                    // flags decided above.
                    foreach (var itemData in layerData)
                    {
                        itemData.SetShowLayer();
                    }
                }

            }
            catch (Exception ex)
            {
                // The error is shown to the user and the method ends; changes already committed by
                // the transaction stay in the document.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK);
                string msg = ex.Message;
            }
        }
        /// <summary>
        /// Rolls back the shared transaction group when it is valid and started, then closes the
        /// window. Any exception from the rollback is swallowed, including one from a null group,
        /// so the window is closed in every case; a null obj skips only the close.
        /// </summary>
        private void Cancel(ICloseable obj)
        {
            try
            {
                // Checking both flags before RollBack avoids calling it on a group that was never
                // started or no longer belongs to a document.
                if (_transactionGroup.IsValidObject && _transactionGroup.HasStarted())
                {
                    _transactionGroup.RollBack();
                }
            }
            catch (Exception ex)
            {

                string msg = ex.Message;
            }

            obj?.Close();
        }
        /// <summary>
        /// Returns the grid of the file control whose path text equals the given path or its file
        /// name alone, or null when none matches.
        /// </summary>
        DataGrid GetDataGridFromControl(string filepath, object obj)
        {
            // The file name without its folder is stored in the shared RhinoFileName property as a
            // side effect, even when no control matches.
            RhinoFileName = System.IO.Path.GetFileName(filepath);

            var window = (RhinoStuffWindow)obj;
            var test = (ListView)window.FindName("FilesListView");
            RhinoFileControl fileControl = null;
            foreach (RhinoFileControl control in test.Items)
            {
                // Both the full path, as stored by RestoreElements, and the name without its
                // folder are compared here.
                if (control.rhinoFilePath.Text.ToString() == RhinoFileName || control.rhinoFilePath.Text.ToString() == filepath)
                {
                    fileControl = control;
                    Button GroupButton = (Button)fileControl.FindName("GroupButton");
                    return fileControl.RhinoObjectsDatagrid;

                }
            }

            return null;
        }

        bool GetIsGroup(string filemane, object obj)
        {
            // Unlike GetDataGridFromControl, the full argument is stored in RhinoFileName and only
            // an exact match on the path text is accepted.
            RhinoFileName = filemane;

            var window = (RhinoStuffWindow)obj;
            var test = (ListView)window.FindName("FilesListView");
            RhinoFileControl fileControl = null;
            foreach (RhinoFileControl control in test.Items)
            {
                if (control.rhinoFilePath.Text.ToString() == filemane)
                {
                    fileControl = control;
                    var curHeader = fileControl.GroupMenu.Header.ToString();

                    // The ungroup header means RestoreElements found the file grouped, so true is
                    // returned; the group header gives false.
                    if (curHeader == Dictionary.menuUngroup)
                    {
                        return true;
                    }

                    // A control whose header matches neither entry is skipped and the search goes
                    // on to the next control.
                    if (curHeader == Dictionary.menuGroup)
                    {
                        return false;

                    }

                }
            }

            // An unknown path or a header matching neither menu entry is treated as not grouped.
            return false;
        }

        /// <summary>
        /// Appends the item and then all its descendants depth-first to layerData; for a parent
        /// with children A (holding A1) and B, the list grows by parent, A, A1, B. Duplicates are
        /// not checked, so the same item added twice appears twice.
        /// </summary>
        private void SetData(LayerElement layerDataItem, ref List<LayerElement> layerData)
    {
        layerData.Add(layerDataItem);
        foreach (var item in layerDataItem.Items)
        {
            SetData(item, ref layerData);
        }
    }
}
}
