/*
 * Reloads a Rhino file that was imported into the Revit document before, and carries each object's
 * earlier settings over to the objects read again from disk. Reload first reads the user control's
 * grid and checks that the source file still exists. It then takes one of two paths, depending on
 * whether Utilities.GetElementGroups finds a Revit group for the imported objects. Without a
 * group, it removes the old elements and reloads, using the previous objects as a template. With a
 * group, it records the group's placement, merges stored object data with the old objects,
 * rebuilds the group, applies the recorded transform and deletes the old group type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.View;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using InsertCivilData.IoC;
using InsertCivilData.Entities.CurrentStateNS;
using InsertCivilData.Common;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Element = Autodesk.Revit.DB.Element;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    internal partial class ExternalCivilDataViewModel
    {
        /// <summary>
        /// Reloads one file's objects. obj must be a RhinoStuffWindow, or the cast below throws.
        /// usercontrol supplies the current grid rows and the path text, which may be a new path.
        /// beforeFilePath selects, from the data stored in the document, the objects that came from
        /// the earlier path.
        /// </summary>
        public void Reload(object obj, RhinoFileControl usercontrol, string beforeFilePath)
        {
            // Only these two exact header strings change IsGroup. Any other header text leaves its
            // current value in place.
            if (usercontrol.GroupMenu.Header.ToString() == "As group")
            {
                IsGroup = false;
            }
            else if (usercontrol.GroupMenu.Header.ToString() == "As group (use block)")
            {
                IsGroup = true;
            }

            OnPropertyChanged("IsRhinoElement");
            var rhinoStuffWindow = (RhinoStuffWindow)obj;
            // Hidden rows are dropped first. The layer ids of the rows still shown are kept so
            // LoadRhinoFile can show the same layers again after the reload.
            var beforeRhinoObjects = usercontrol.RhinoObjectsDatagrid.Items.Cast<LayerElement>().Where(x => x.ShowLayerRow != ShowLayerRow.Hide).ToList();
            var visibleWasLayers = LayerTreeHelper.GetAllLayersId(beforeRhinoObjects);
            // The first flattened object's FilePath stands for the whole grid, so the grid needs
            // at least one object with a path. On the no-group path, its unit system and
            // shared-coordinate flag are also read.
            var beforeFlatRhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(beforeRhinoObjects);
            var before = beforeFlatRhinoObjects.FirstOrDefault().FilePath;
            // When the old file is gone, only the dialog is shown. No element is removed and
            // nothing is reloaded. IsGroup and the IsRhinoElement notification above have already
            // taken effect.
            if (!File.Exists(before))
            {
                var dialog = new TaskDialog("File does not exist");
                dialog.MainInstruction = "Original file path: " + before + " does not exist. You need to choose a new path and create new CivilDataset";
                dialog.MainContent = "Rhino file path " + before + " does not exist";
                dialog.Show();
            }
            else
            {
                this.RhinoUnit = new RhinoUnitInstance(beforeFlatRhinoObjects.FirstOrDefault().UnitSystem);
                OnPropertyChanged("RhinoUnit");
                // The groups and the similar groups are read here, before any element is removed.
                // The similar groups are handed to RecreateGroups near the end of the grouped
                // path.
                var group = Utilities.GetElementGroups(beforeFlatRhinoObjects);
                List<Group> similiarGroups = Utilities.GetSimilarGroups(group);
                // No group holds the imported elements. The old elements are removed, and the file
                // is loaded again with the previous flattened objects and the remembered visible
                // layers as input.
                if (group == null)
                {
                    RemoveRhinoObjects(usercontrol.rhinoFilePath.Text, obj, false);
                    var newRhinoFileControl = LoadRhinoFile(usercontrol.rhinoFilePath.Text, obj, beforeFlatRhinoObjects, beforeFlatRhinoObjects.FirstOrDefault().IsSharedCoordinate, visibleWasLayers);
                    // Each top-level grid row is flattened on its own, so every layer row gets a
                    // category worked out from its own objects only.
                    var rhinoStuffObject = newRhinoFileControl.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                    foreach (var layerElement in rhinoStuffObject)
                    {
                        var layerElements = new System.Collections.Generic.List<LayerElement>();
                        layerElements.Add(layerElement);
                        var flatRhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layerElements);
                        foreach (var element in flatRhinoObjects)
                        {
                            // Each object is stamped with the current document, path and file
                            // name, so a newly chosen path replaces the old one on every object.
                            element.Doc = _doc;
                            element.FilePath = usercontrol.rhinoFilePath.Text;
                            element.FileName = usercontrol.rhinoFileNameTextBlock.Text;
                        }
                        // More than one distinct grid category gives the row the custom category.
                        // For example, objects showing "Walls" and "Floors" give two distinct
                        // values, so the row becomes custom. If all show "Walls", the first object
                        // with a non-empty RevitCategory decides.
                        var categories = flatRhinoObjects.Select(x => x.RevitCategoryForGrid).Distinct().ToList();
                        if (categories.Count > 1)
                        {
                            layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                        }
                        else
                        {
                            var flatRhinoObjectWithCategory = flatRhinoObjects.Where(x => string.IsNullOrEmpty(x.RevitCategory) == false).FirstOrDefault();
                            if (flatRhinoObjectWithCategory != null)
                            {
                                layerElement.SetCategoryByName(flatRhinoObjectWithCategory.RevitCategory);
                            }
                            // If the category lookup found nothing, or no object carried a
                            // category, the row falls back to the custom category so it is never
                            // left without one.
                            if (layerElement.SelectedCategoryInstance == null)
                            {
                                layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                            }
                        }
                    }
                }
                else
                {
                    // The old group's placement is taken before the removal below deletes its
                    // members. This covers the reference point instance's location point, its
                    // rotation angles and the group type id. All of these are used after the
                    // reload to place the new group and to delete the old type.
                    var location = group.Location;
                    var insertPoint = LocationHelper.GetInsertPoint(group);
                    var fi = Utilities.GetGroupReferencePoint(group);
                    var point = fi.Location as LocationPoint;
                    var groupId = group.GroupType.Id;
                    var insertPointRevitValues = point.Point;
                    var angleXRad = 0.0;
                    var angleYRad = 0.0;
                    var angleZRad = 0.0;
                    // GetRevitRotation returns the reference point instance's rotation about each
                    // axis through the three out values. These values go unchanged to
                    // ApplyTransformToElement later.
                    LocationHelper.GetRevitRotation(fi, out angleXRad, out angleYRad, out angleZRad);
                    //remove all existents rhino objects
                    var layerElements = RemoveRhinoObjects(usercontrol.rhinoFilePath.Text, obj, false);
                    // RemoveRhinoObjects returns the layer tree of the objects it removed. Once
                    // flattened, these are the "old" objects whose settings are matched by Rhino
                    // id below.
                    var flatRhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layerElements);

                    var style = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
                    // The first removed object's OriginPoint is the source origin passed to
                    // ApplyTransformToElement. The removal must therefore have returned at least
                    // one object.
                    var originPoint = flatRhinoObjects.FirstOrDefault().OriginPoint;
                    // Object data saved in the document's data storage is read back and flattened.
                    // haveRhinoData only shows that the flattened list is not null, so it can
                    // still be empty.
                    var elementsData = Utilities.GetObjectsFromDataStorage(_doc);
                    var flatElementsData = LayerTreeHelper.GetRhinoObjectsFromTree(elementsData);
                    var haveRhinoData = false;
                    if (flatElementsData != null)
                    {
                        haveRhinoData = true;
                    }
                    if (haveRhinoData)
                    {
                        if (group == null)
                        {
                            // Stored objects are narrowed to those from the earlier path. Each one
                            // takes IsSetVisible and IsEnabled from the old object that holds its
                            // first Rhino id, and the stored list is then reloaded as the
                            // template.
                            flatElementsData = flatElementsData.Where(x => x.FilePath == beforeFilePath).ToList();
                            var isShared = flatElementsData.FirstOrDefault().IsSharedCoordinate;
                            foreach (var rObj in flatElementsData)
                            {
                                if (flatRhinoObjects.Where(x => x.RhinoIds.Contains(rObj.RhinoIds.FirstOrDefault())) != null)
                                {
                                    var even = flatRhinoObjects.Where(x => x.RhinoIds.Contains(rObj.RhinoIds.FirstOrDefault())).FirstOrDefault();
                                    rObj.IsSetVisible = even.IsSetVisible;
                                    rObj.IsEnabled = even.IsEnabled;
                                }
                            }
                            this.RhinoUnit = new RhinoUnitInstance(beforeFlatRhinoObjects.FirstOrDefault().UnitSystem);
                            OnPropertyChanged("RhinoUnit");
                            var newRhinoFileControl = LoadRhinoFile(usercontrol.rhinoFilePath.Text, obj, flatElementsData, isShared, visibleWasLayers);
                            var rhinoStuffObject = newRhinoFileControl.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                            flatElementsData = LayerTreeHelper.GetRhinoObjectsFromTree(rhinoStuffObject);
                            // SetOriginForDisbled runs on the reloaded objects before
                            // ApplyChanges, so disabled objects have their origin set before the
                            // changes are applied. The true argument is passed the same way on
                            // both grouped paths.
                            LocationHelper.SetOriginForDisbled(flatElementsData);
                            this.ApplyChanges(rhinoStuffWindow, flatElementsData, true);
                            // ItemsForView is rebuilt from the shapes of every reloaded object, so
                            // it lists the Revit element ids that now exist for this file.
                            this.ItemsForView.Clear();
                            foreach (var item in flatElementsData)
                            {
                                this.ItemsForView.AddRange(item.Shapes);
                            }
                            // Objects that hold geometry objects start with isApplytransForm
                            // false. For them, the needApply result below falls back to this value
                            // unless the FamilyInstance rule forces it to true.
                            foreach (var item in flatElementsData)
                            {
                                if (item.GeomObjects != null && item.GeomObjects.Count > 0)
                                {
                                    item.isApplytransForm = false;
                                }
                            }
               
                            // The match to an old object uses each of the item's Rhino ids in
                            // turn. afterItem is declared outside the id loop, so a match found
                            // for an earlier id carries over. The settings copy and the
                            // transaction run once per id, not once per item.
                            foreach (var item in flatElementsData)
                            {
                                RhinoObject afterItem = null;
                                foreach (var id in item.RhinoIds)
                                {
                                    if (flatRhinoObjects.Where(x => x.RhinoIds.Contains(id)).Count() > 0)
                                    {
                                        afterItem = flatRhinoObjects.Where(x => x.RhinoIds.Contains(id)).FirstOrDefault();
                                    }

                                    Element element = null;
                                    var needApply = true;

                                    // needApply is true only when the first shape is a
                                    // FamilyInstance and the matched old object is not set
                                    // visible. Otherwise it equals the item's own
                                    // isApplytransForm. It is written back only when no old object
                                    // matched.
                                    if (item.Shapes != null && item.Shapes.Count > 0)
                                    {
                                        element = _doc.GetElement(item.Shapes.FirstOrDefault());
                                    }
                                    if (element != null && element is FamilyInstance && afterItem.IsSetVisible == true)
                                    {
                                        needApply = item.isApplytransForm;
                                    }
                                    else if (element != null && element is FamilyInstance && afterItem.IsSetVisible != true)
                                    {
                                        needApply = true;
                                    }
                                    else
                                    {
                                        needApply = item.isApplytransForm;
                                    }
                                    // A matched old object passes every import setting to the
                                    // reloaded item: category, family, material, graphics style,
                                    // level, topo solid and visibility. The reloaded geometry then
                                    // keeps the user's choices.
                                    if (afterItem != null)
                                    {
                                        item.RevitCategory = afterItem.RevitCategory;
                                        item.IsApplySystemFamimly = afterItem.IsApplySystemFamimly;
                                        item.IsChanged = afterItem.IsChanged;
                                        item.IsSharedCoordinate = afterItem.IsSharedCoordinate;
                                        item.IsDuplicate = afterItem.IsDuplicate;
                                        item.IsFitForTopography = afterItem.IsFitForTopography;
                                        item.IsNewFamily = afterItem.IsNewFamily;
                                        item.IsReplaceGraphicsStyle = afterItem.IsReplaceGraphicsStyle;
                                        item.IsReplaceMaterial = afterItem.IsReplaceMaterial;
                                        item.IsRestored = afterItem.IsRestored;
                                        item.IsSetVisible = afterItem.IsSetVisible;
                                        item.IsTopoSolid = afterItem.IsTopoSolid;
                                        item.RevitParameters = afterItem.RevitParameters;
                                        item.CategoryForFamilyForReplace = afterItem.CategoryForFamilyForReplace;
                                        item.Doc = afterItem.Doc;
                                        item.Material = afterItem.Material;
                                        item.ImportAsCategory = afterItem.ImportAsCategory;
                                        item.ImportAsFamily = afterItem.ImportAsFamily;
                                        item.ImportMaterialAs = afterItem.ImportMaterialAs;
                                        item.MaterialId = afterItem.MaterialId;
                                        item.GraphicsStyle = afterItem.GraphicsStyle;
                                        item.GraphicsStyleId = afterItem.GraphicsStyleId;
                                        item.FamilyInstanceHostId = afterItem.FamilyInstanceHostId;
                                        item.FamilyInstanceHostIdInt = afterItem.FamilyInstanceHostIdInt;
                                        item.FamilyInstanceHostId = afterItem.FamilyInstanceHostId;
                                        item.FamilyInstanceHostIdInt = afterItem.FamilyInstanceHostIdInt;
                                        item.FamilyForReplace = afterItem.FamilyForReplace;
                                        item.NewFamilyId = afterItem.NewFamilyId;
                                        item.NewFamilyIdInt = afterItem.NewFamilyIdInt;
                                        item.IsNewFamily = afterItem.IsNewFamily;
                                        item.LayerId = afterItem.LayerId;
                                        item.Level = afterItem.Level;
                                        item.LevelCorrection = afterItem.LevelCorrection;
                                        item.TopoSolidTypeId = afterItem.TopoSolidTypeId;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                        item.Visisbility = afterItem.Visisbility;
                                        item.LinesColor = afterItem.LinesColor;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                    }
                                    else
                                    {
                                        item.isApplytransForm = needApply; // TO AVOID RELOAD PROBLEM
                                    }
                                    // Each shape's insert point in Revit is compared, in order,
                                    // with the item's stored location within 0.001 internal units.
                                    // Locations must hold at least as many entries as Shapes, in
                                    // the same order, or indexing fails.
                                    var i = 0;
                                    var tr = new Transaction(_doc, "testwwwwww");
                                    tr.Start();
                                    if (item.Visisbility == true)
                                    {
                                        foreach (var elem in item.Shapes)
                                        {
                                            var revitElem = _doc.GetElement(elem);
                                            var rhinoItemRevitInsertPoint = LocationHelper.GetInsertPoint(revitElem);
                                            var locRhinoItem = item.Locations[i];

                                            var equal = rhinoItemRevitInsertPoint.IsAlmostEqualTo(locRhinoItem, 0.001);
                                            i++;
                                        }
                                    }
                                    tr.Commit();
                                }
                            }
                            // The grid rows' categories are worked out again after the reload,
                            // using the same rule as the no-group path. The rows then reflect the
                            // categories copied from the old objects.
                            foreach (var layerElement in rhinoStuffObject)
                            {
                                var layerElementList = new System.Collections.Generic.List<LayerElement>();
                                layerElementList.Add(layerElement);
                                var flatRhinoObjectss = LayerTreeHelper.GetRhinoObjectsFromTree(layerElementList);
                                foreach (var element in flatRhinoObjectss)
                                {
                                    element.Doc = _doc;
                                }
                                var categories = flatRhinoObjectss.Select(x => x.RevitCategoryForGrid).Distinct().ToList();
                                if (categories.Count > 1)
                                {
                                    layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                                }
                                else
                                {
                                    var flatRhinoObjectWithCategory = flatRhinoObjectss.Where(x => string.IsNullOrEmpty(x.RevitCategory) == false).FirstOrDefault();
                                    if (flatRhinoObjectWithCategory != null)
                                    {
                                        layerElement.SetCategoryByName(flatRhinoObjectWithCategory.RevitCategory);
                                    }
                                    if (layerElement.SelectedCategoryInstance == null)
                                    {
                                        layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The stored objects from the earlier path are moved to the path and
                            // file name now shown in the control. The reload below then reads the
                            // file from there.
                            flatElementsData = flatElementsData.Where(x => x.FilePath == beforeFilePath).ToList();
                            foreach (var rObj in flatElementsData)
                            {
                                rObj.FilePath = usercontrol.rhinoFilePath.Text;
                                rObj.FileName = usercontrol.rhinoFileNameTextBlock.Text;
                                // The block runs only when an old object has the matching id, so
                                // even is never null inside it.
                                if (flatRhinoObjects.Where(x => x.RhinoIds.Contains(rObj.RhinoIds.FirstOrDefault())).Any())
                                {
                                    var even = flatRhinoObjects.Where(x => x.RhinoIds.Contains(rObj.RhinoIds.FirstOrDefault())).FirstOrDefault();
                                    rObj.Visisbility = even.Visisbility;
                                    rObj.IsEnabled = even.IsEnabled;
                                }
                            }
                            // The shared-coordinate flag comes from the first stored object of the
                            // earlier path. That filtered list must therefore hold at least one
                            // object.
                            var isShared = flatElementsData.FirstOrDefault().IsSharedCoordinate;

                            // The stored objects, now carrying the old visibility and enabled
                            // flags, are the template for the reload. The remembered layer ids
                            // restore which layers are shown.
                            var newRhinoFileControl = LoadRhinoFile(usercontrol.rhinoFilePath.Text, obj, flatElementsData, isShared, visibleWasLayers);
                            
                            var rhinoStuffObject = newRhinoFileControl.RhinoObjectsDatagrid.Items.Cast<LayerElement>().ToList();
                            flatElementsData = LayerTreeHelper.GetRhinoObjectsFromTree(rhinoStuffObject);
                            // The reloaded objects get their origins set and their changes applied
                            // before the old and new lists are merged by id below.
                            LocationHelper.SetOriginForDisbled(flatElementsData);
                            this.ApplyChanges(rhinoStuffWindow, flatElementsData, true);
                            this.ItemsForView.Clear();
                            foreach (var item in flatElementsData)
                            {
                                this.ItemsForView.AddRange(item.Shapes);
                            }
                            var forRemove = flatElementsData.Where(x => x.Shapes.Count == 0);
                            var needRemove = new List<RhinoObject>();

                            var finalList = new List<RhinoObject>();
                            // Old objects whose Rhino ids no longer appear in the reloaded data
                            // are collected for removal. For example, old ids {A, B} and reloaded
                            // ids {B, C} mark A.
                            foreach (var item in flatRhinoObjects)
                            {
                                RhinoObject afterItem = null;
                                foreach (var id in item.RhinoIds)
                                {
                                    if (flatElementsData.Where(x => x.RhinoIds.Contains(id)).Count() > 0)
                                    {
                                        afterItem = flatElementsData.Where(x => x.RhinoIds.Contains(id)).FirstOrDefault();
                                    }
                                }
                                if (afterItem == null)
                                {
                                    needRemove.Add(item);
                                }
                            }
                            // The check against flatElementsData always finds the item itself, so
                            // afterItem becomes the old object matching the item's last id, or
                            // null. Items with no old match are new. In the example, C is added.
                            foreach (var item in flatElementsData)
                            {
                                RhinoObject afterItem = null;
                                foreach (var id in item.RhinoIds)
                                {
                                    if (flatElementsData.Where(x => x.RhinoIds.Contains(id)).Count() > 0)
                                    {
                                        afterItem = flatRhinoObjects.Where(x => x.RhinoIds.Contains(id)).FirstOrDefault();
                                    }
                                }
                                if (afterItem == null)
                                {
                                    finalList.Add(item);
                                }
                            }
                            // After the merge, flatRhinoObjects holds the old objects still in the
                            // file plus the newly found ones. In the example that is {B, C}, which
                            // is the list the settings lookup below searches.
                            foreach (var item in needRemove)
                            {
                                flatRhinoObjects.Remove(item);
                            }

                            flatRhinoObjects.AddRange(finalList);


                            //to avoid rhino topo solid problem
                            foreach (var item in flatElementsData)
                            {

                                // Same per-id lookup as above, now against the merged list. Newly
                                // added reloaded objects can match themselves, so their settings
                                // are copied onto themselves.
                                RhinoObject afterItem = null;
                                foreach (var id in item.RhinoIds)
                                {

                                    if (flatRhinoObjects.Where(x => x.RhinoIds.Contains(id)).Count() > 0)
                                    {
                                        afterItem = flatRhinoObjects.Where(x => x.RhinoIds.Contains(id)).FirstOrDefault();

                                    }
                                    // The needApply decision uses the first shape only. Shapes
                                    // must be non-null here, because the visibility check below
                                    // iterates over it without a null test.
                                    Element element = null;
                                    var needApply = true;
                                    if (item.Shapes != null && item.Shapes.Count > 0)
                                    {
                                        element = _doc.GetElement(item.Shapes.FirstOrDefault());
                                    }

                                    // afterItem may still be null here. It is then treated as not
                                    // set visible.
                                    if (element != null && element is FamilyInstance && afterItem?.IsSetVisible == true)
                                    {
                                        needApply = item.isApplytransForm;
                                    }
                                    else if (element != null && element is FamilyInstance && afterItem?.IsSetVisible != true)
                                    {
                                        needApply = true;
                                    }
                                    else
                                    {
                                        needApply = item.isApplytransForm;
                                    }
                                
                                    // The full settings copy mirrors the one in the other grouped
                                    // branch, so both paths carry the same set of properties to
                                    // the reloaded item.
                                    if (afterItem != null)
                                    {
                                        item.RevitCategory = afterItem.RevitCategory;
                                        item.IsApplySystemFamimly = afterItem.IsApplySystemFamimly;
                                        item.IsChanged = afterItem.IsChanged;
                                        item.IsSharedCoordinate = afterItem.IsSharedCoordinate;
                                        item.IsDuplicate = afterItem.IsDuplicate;
                                        item.IsFitForTopography = afterItem.IsFitForTopography;
                                        item.IsNewFamily = afterItem.IsNewFamily;
                                        item.IsReplaceGraphicsStyle = afterItem.IsReplaceGraphicsStyle;
                                        item.IsReplaceMaterial = afterItem.IsReplaceMaterial;
                                        item.IsRestored = afterItem.IsRestored;
                                        item.IsSetVisible = afterItem.IsSetVisible;
                                        item.IsTopoSolid = afterItem.IsTopoSolid;
                                        item.RevitParameters = afterItem.RevitParameters;
                                        item.CategoryForFamilyForReplace = afterItem.CategoryForFamilyForReplace;
                                        item.Doc = afterItem.Doc;
                                        item.Material = afterItem.Material;
                                        item.ImportAsCategory = afterItem.ImportAsCategory;
                                        item.ImportAsFamily = afterItem.ImportAsFamily;
                                        item.ImportMaterialAs = afterItem.ImportMaterialAs;
                                        item.MaterialId = afterItem.MaterialId;
                                        item.GraphicsStyle = afterItem.GraphicsStyle;
                                        item.GraphicsStyleId = afterItem.GraphicsStyleId;
                                        item.FamilyInstanceHostId = afterItem.FamilyInstanceHostId;
                                        item.FamilyInstanceHostIdInt = afterItem.FamilyInstanceHostIdInt;
                                        item.FamilyInstanceHostId = afterItem.FamilyInstanceHostId;
                                        item.FamilyInstanceHostIdInt = afterItem.FamilyInstanceHostIdInt;
                                        item.FamilyForReplace = afterItem.FamilyForReplace;
                                        item.NewFamilyId = afterItem.NewFamilyId;
                                        item.NewFamilyIdInt = afterItem.NewFamilyIdInt;
                                        item.IsNewFamily = afterItem.IsNewFamily;
                                        item.LayerId = afterItem.LayerId;
                                        item.Level = afterItem.Level;
                                        item.LevelCorrection = afterItem.LevelCorrection;
                                        item.TopoSolidTypeId = afterItem.TopoSolidTypeId;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                        item.Visisbility = afterItem.Visisbility;
                                        item.LinesColor = afterItem.LinesColor;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                        item.TopoSolidTypeIdInt = afterItem.TopoSolidTypeIdInt;
                                    }
                                    else
                                    {
                                        item.isApplytransForm = needApply; // TO AVOID RELOAD PROBLEM
                                    }
                                    // The same insert-point comparison as above runs inside its
                                    // own transaction, once for each Rhino id of the item. It
                                    // requires Locations to line up with Shapes.
                                    var i = 0;
                                    var tr = new Transaction(_doc, "testwwwwww");
                                    tr.Start();
                                    if (item.Visisbility == true)
                                    {
                                        foreach (var elem in item.Shapes)
                                        {
                                            var revitElem = _doc.GetElement(elem);
                                            var rhinoItemRevitInsertPoint = LocationHelper.GetInsertPoint(revitElem);
                                            var locRhinoItem = item.Locations[i];

                                            var equal = rhinoItemRevitInsertPoint.IsAlmostEqualTo(locRhinoItem, 0.001);
                                            i++;
                                        }
                                    }
                                
                                    tr.Commit();
                                }
                            }
                            // Grid row categories are worked out again from the merged settings.
                            // For example, a row whose objects now show one category gets it,
                            // while a row showing two gets the custom category.
                            foreach (var layerElement in rhinoStuffObject)
                            {
                                var layerElementList = new System.Collections.Generic.List<LayerElement>();
                                layerElementList.Add(layerElement);
                                var flatRhinoObjectss = LayerTreeHelper.GetRhinoObjectsFromTree(layerElementList);
                                foreach (var element in flatRhinoObjectss)
                                {
                                    element.Doc = _doc;
                                }
                                var categories = flatRhinoObjectss.Select(x => x.RevitCategoryForGrid).Distinct().ToList();
                                if (categories.Count > 1)
                                {
                                    layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                                }
                                else
                                {
                                    var flatRhinoObjectWithCategory = flatRhinoObjectss.Where(x => string.IsNullOrEmpty(x.RevitCategory) == false).FirstOrDefault();
                                    if (flatRhinoObjectWithCategory != null)
                                    {
                                        layerElement.SetCategoryByName(flatRhinoObjectWithCategory.RevitCategory);
                                    }
                                    if (layerElement.SelectedCategoryInstance == null)
                                    {
                                        layerElement.SetCategoryByName(ExternalCivilDataViewModel.CUSTOM_CATEGORY);
                                    }
                                }
                            }

                            // The grid is refreshed so the rows show the copied settings and
                            // categories before the group is rebuilt.
                            newRhinoFileControl.RhinoObjectsDatagrid.Items.Refresh();
                            newRhinoFileControl.RhinoObjectsDatagrid.UpdateLayout();
                            // One transaction covers finding the new group, moving it and deleting
                            // the old group type. It is committed once partway and restarted, then
                            // committed at the end.
                            var groupTransaction = new Transaction(_doc, "testwwwwww");
                            groupTransaction.Start();
                            // The group is looked up again from the reloaded objects. Regenerate
                            // runs before its reference point and location are read, so they
                            // reflect the elements created by the reload.
                            var group1 = Utilities.GetElementGroups(flatElementsData);
                            _doc.Regenerate();
                            if (group1 != null)
                            {
                                var fi1 = Utilities.GetGroupReferencePoint(group1);
                                var location1 = fi1.Location;
                                var insertPoint1 = LocationHelper.GetInsertPoint(group1);
                                var celcius1 = fi1.get_Parameter(BuiltInParameter.BUTT_DIRECTION);
                                var qq = celcius1.AsDouble();
                                // The changes so far are committed before the transform. The same
                                // transaction is then started again, so moving the group is
                                // committed separately.
                                groupTransaction.Commit();
                                groupTransaction.Start();
                                _doc.Regenerate();
                                // The new group is moved from the old objects' origin to the old
                                // reference point's position and rotated by the recorded angles.
                                // This puts it where the old group stood.
                                ApplyTransformToElement(group1, originPoint, insertPointRevitValues, angleXRad, angleYRad, angleZRad);
                                _doc.Regenerate();
                                var insertPoint2 = LocationHelper.GetInsertPoint(group1);
                            }
                            // When the merged list is not empty, the grid is bound straight to the
                            // reloaded row list so later property changes update the rows.
                            if (flatRhinoObjects.Count != 0)
                            {
                                var datagrid = newRhinoFileControl.RhinoObjectsDatagrid;
                                datagrid.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding()
                                {
                                    Source = rhinoStuffObject,
                                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                                });

                                datagrid.Items.Refresh();
                                datagrid.UpdateLayout();
                            }
                          
                            // The similar groups recorded before removal are rebuilt around the
                            // new group, with group1 possibly null if no group was found.
                            RecreateGroups(similiarGroups, group1);
                            if (groupId != null)
                            {
                                // The old group type, recorded before removal, is deleted inside
                                // the restarted transaction, after the new group has been placed.
                                _doc.Delete(groupId);
                            }
                            _doc.Regenerate();
                            groupTransaction.Commit();
                        }

                    }
                    else
                    {
                        // With no stored data, the removed objects themselves are the reload
                        // template, and their shared-coordinate flag comes from the first one.
                        var isShared = flatRhinoObjects.FirstOrDefault().IsSharedCoordinate;
                        var newRhinoFileControl = LoadRhinoFile(usercontrol.rhinoFilePath.Text, obj, flatRhinoObjects, isShared, visibleWasLayers);
                        LocationHelper.SetOriginForDisbled(flatRhinoObjects);
                    }
                    // Only the grouped path resets the start mode to Start and runs StartAction
                    // and ChangePreview afterwards. The no-group path and the missing-file path
                    // skip these calls.
                    var current = IoCContainer.ResolveMain<ICurrentState>();
                    current.StartMode = StartMode.Start;
                    StartAction();
                    ChangePreview();
                }
            }
        }
    }
}
