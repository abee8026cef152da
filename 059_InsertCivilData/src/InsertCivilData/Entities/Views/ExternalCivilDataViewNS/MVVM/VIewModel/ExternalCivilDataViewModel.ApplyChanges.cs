/*
 * Applies the pending edits from imported 3dm objects to the open Revit document, one source file
 * at a time. For each file it dissolves existing groups that hold the file's elements and
 * validates topography, floor and line candidates. It then replaces changed elements with family
 * instances, DirectShapes or system toposolids and floors, and stores object ids, materials and
 * parameters. Finally it regroups the file around a reference point. One Transaction object is
 * committed and restarted many times so later steps see earlier changes. State shared across steps
 * includes refElement, groupType, groupsToRecreate, group and createdCentralPointXYZ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.Views.Misc.Components;
using Rhino.FileIO;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using Properties = RhinoImport.Properties;
using Translation = RhinoImport.Translation;

internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// A non-null rhinoRestoredObjects switches to restore mode: only the first restored object's
    /// file is processed, parameters are not written, and no layer data is saved or window closed.
    /// IsForceGroup set to true makes every file grouped regardless of GetIsGroup. refPointInput
    /// only triggers an extra Regenerate when no group reference point was found. obj is the
    /// closeable view used to read the datagrid and closed at the end.
    /// </summary>
    private void ApplyChanges(ICloseable obj, List<RhinoObject> rhinoRestoredObjects, bool? IsForceGroup, Element? refPointInput = null)
    {
        // Compared against CategoryInstance.BuildInCategory cast to int, so categories matching
        // this raw value take the toposolid route below.
        const int toposolidCategoryId = -2001079;
        // Cast to BuiltInParameter to look up a parameter on new DirectShapes and topography
        // surfaces; it is set only when the element has it.
        const int levelParameterId = -1001952;
        try
        {
            List<LayerElement>? layersWithElements = GetLayersFromDatagrid(obj, null);
            List<RhinoObject>? RhinoObjectsFromLayers = LayerTreeHelper.GetRhinoObjectsFromTree(layersWithElements);
            List<string> filepathList = new List<string>();
            // Distinct makes each source file run once. In restore mode an empty list makes
            // FirstOrDefault return null, so reading FilePath throws and the outer catch shows the
            // error.
            if (rhinoRestoredObjects == null)
                filepathList.AddRange(RhinoObjectsFromLayers.Select(x => x.FilePath).Distinct().ToList());
            else
                filepathList.Add(rhinoRestoredObjects.FirstOrDefault().FilePath);
            // Collects fileLayers of each file that reaches the end of its try block; the whole
            // list is written to data storage after the loop.
            layersWithElements = new List<LayerElement>();
            foreach (string filepath in filepathList)
            {
                // Each file gets its own progress window on a 0 to 100 scale; object processing
                // fills it up to 95, and post-processing moves it to 95 and then 100.
                ProgessBarForm progressBarForm = new ProgessBarForm();
                progressBarForm.Show();
                progressBarForm.Activate();
                progressBarForm.progressBar.Minimum = 0;
                progressBarForm.progressBar.Maximum = 100;
                UIDocument revitUIDoc = _uiApp.ActiveUIDocument;
                XYZ createdCentralPointXYZ = null;
                ElementId? familyId = ElementId.InvalidElementId;
                RhinoToRevitConverter rhinoToRevitConverter = new RhinoToRevitConverter(_doc);
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(_doc);
                // Snapshot of all groups taken before any change; it is scanned below for groups
                // that contain this file's elements.
                var groupListInitial = filteredElementCollector.OfClass(typeof(Group)).Cast<Group>().ToList();
                GroupType? groupType = null;
                Group? group = null;
                List<Group>? groupsToRecreate = null;
                Element? refElement = null;
                List<Group> groupListInCurrentRecreate = new List<Group>();
                // This single Transaction object is committed and restarted many times below, so
                // each Start must be matched before the next; the failure preprocessor is attached
                // before the first Start.
                Transaction transaction = new Transaction(_doc, Properties.Settings.Default.transactionName);
                FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                failureHandlingOptions.SetFailuresPreprocessor(new WarningSwallower());
                transaction.SetFailureHandlingOptions(failureHandlingOptions);
                transaction.Start();
                try
                {
                    // Resets the bound progress value so the view starts each file from zero.
                    CurrentProgress = 0;
                    OnPropertyChanged("CurrentProgress");
                    // Hidden objects that still own elements; their elements are deleted once the
                    // file's group decision is made.
                    List<RhinoObject> objectsToDuplicateInCurrentRecreate = new List<RhinoObject> { };
                    // Scratch list reused per object to collect the ids of the new elements that
                    // replace its Shapes.
                    List<ElementId> oldElementInRecreateGroup = new List<ElementId>();
                    var oldShapesDict = new Dictionary<ElementId, string>();
                    List<RhinoObject> rhinoObjects = new List<RhinoObject>();
                    List<RhinoObject> allRhinoObjectsFromGH = new List<RhinoObject>();
                    List<LayerElement> fileLayers = new List<LayerElement>();
                    // Получение rhinoObjects для конкретного файла
                    if (rhinoRestoredObjects != null)
                    {
                        // Restore mode marks objects as changed unless their category is Generic
                        // Models; an object whose category name is not in CategoriesList is also
                        // marked changed, and Generic Model objects keep their flag.
                        allRhinoObjectsFromGH = rhinoRestoredObjects;
                        foreach (RhinoObject item in allRhinoObjectsFromGH)
                        {
                            CategoryInstance? catInst = CategoriesList.Where(x => x.Name == item.RevitCategory).FirstOrDefault();
                            if (catInst != null && catInst.BuildInCategory != BuiltInCategory.OST_GenericModel)
                            {
                                item.IsChanged = true;
                            }
                            else
                            {
                                if (catInst == null)
                                {
                                    item.IsChanged = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Normal mode takes only this file's layers from the grid; the same
                        // fileLayers are appended to layersWithElements at the end.
                        fileLayers = GetLayersFromDatagrid(obj, filepath);
                        allRhinoObjectsFromGH = LayerTreeHelper.GetRhinoObjectsFromTree(fileLayers);
                    }

                    // Any still-valid group that contains at least one shape of any object is
                    // ungrouped and deleted so its members can be replaced. groupType,
                    // groupsToRecreate and refElement keep the values of the last such group.
                    // Example: two groups each holding one shape are both dissolved, and groupType
                    // comes from the second.
                    foreach (var gr in groupListInitial)
                    {
                        if (gr.IsValidObject)
                        {
                            List<ElementId> groupMembersId = gr.GetMemberIds().ToList();
                            foreach (RhinoObject rho in allRhinoObjectsFromGH)
                            {
                                if (rho.Shapes.Where(x => groupMembersId.Contains(x)).Count() > 0)
                                {
                                    groupListInCurrentRecreate.Add(gr);
                                    // The reference point and similar groups are read before
                                    // UngroupMembers and Delete, because the group element is gone
                                    // afterwards.
                                    FamilyInstance groupReferencePoint = Utilities.GetGroupReferencePoint(gr);
                                    groupType = gr.GroupType;
                                    groupsToRecreate = Utilities.GetSimilarGroups(gr);
                                    gr.UngroupMembers();
                                    _doc.Delete(gr.Id);
                                    if (groupReferencePoint != null)
                                        refElement = groupReferencePoint;
                                    // Stops scanning objects for this group once one match
                                    // dissolved it.
                                    break;
                                }
                            }
                        }
                    }
                    // The extra regeneration happens only when no dissolved group supplied a
                    // reference point but a caller point was passed.
                    if (refElement == null && refPointInput != null)
                        _doc.Regenerate();
                    // Hidden objects that own elements go to the duplicate list and their ids to
                    // oldElementInRecreateGroup; visible objects are rebuilt only if both changed
                    // and enabled. Every object gets the document and refreshes its floor and
                    // toposolid data.
                    foreach (var rhinoObj in allRhinoObjectsFromGH)
                    {
                        if (rhinoObj.Visisbility == false && rhinoObj.Shapes != null && rhinoObj.Shapes.Count > 0)
                        {
                            oldElementInRecreateGroup.AddRange(rhinoObj.Shapes);
                            objectsToDuplicateInCurrentRecreate.Add(rhinoObj);
                        }
                        else
                        {
                            if (rhinoObj.IsChanged && rhinoObj.IsEnabled)
                            {
                                rhinoObjects.Add(rhinoObj);
                            }
                        }
                        rhinoObj.Doc = _doc;
                        rhinoObj.UpdateFloorAndToposolid();
                    }
                    CategoryInstance LinesCategory = CategoriesList.Where(x => x.BuildInCategory == BuiltInCategory.OST_Lines).FirstOrDefault();
                    CategoryInstance TopoCategory = CategoriesList.Where(x => x.BuildInCategory == BuiltInCategory.OST_Topography).FirstOrDefault();
                    CategoryInstance TopoSolidCategory = CategoriesList.Where(x => (int)x.BuildInCategory == toposolidCategoryId).FirstOrDefault();
                    CategoryInstance FloorCategory = CategoriesList.Where(x => x.BuildInCategory == BuiltInCategory.OST_Floors).FirstOrDefault();
                    // Topography objects are always checked; floor and toposolid objects only when
                    // they will become system elements (IsApplySystemFamimly), since only those
                    // need triangle-based surfaces.
                    List<RhinoObject> rhinoObjectsToCheckFloorAndtoposolit = rhinoObjects.Where(x => x.RevitCategory == TopoCategory.Name || ((x.RevitCategory == TopoSolidCategory.Name || x.RevitCategory == FloorCategory.Name) && x.IsApplySystemFamimly)).ToList();
                    List<RhinoObject> rhinoObjectsToCheckLines = rhinoObjects.Where(x => x.RevitCategory == LinesCategory.Name).ToList();

                    // Validation runs before any replacement: a failing element rolls back
                    // everything done for this file, including the dissolved groups, and leaves
                    // the whole method. Exceptions from a single element are swallowed and the
                    // check moves on.
                    foreach (RhinoObject rhinoObj in rhinoObjectsToCheckFloorAndtoposolit)
                    {
                        if (rhinoObj.Shapes != null && rhinoObj.Shapes.Count > 0)
                        {
                            foreach (ElementId id in rhinoObj.Shapes)
                            {
                                try
                                {
                                    Element element = _doc.GetElement(id);
                                    bool isCorrectType = false;
                                    // Elements that fail the triangle check are skipped here
                                    // rather than rejected, and are skipped again when the system
                                    // elements are built.
                                    if (!GeometryChecker.CheckTriangle(element))
                                    {
                                        isCorrectType = false;
                                        continue;
                                    }
                                    if (rhinoObj.CanCreateTopography == CheckTopography.CanCreateTopography)
                                        isCorrectType = true;
                                    else
                                    {
                                        if (rhinoObj.CanCreateTopography == CheckTopography.CanNotCreateTopography)
                                        {
                                            isCorrectType = false;
                                        }
                                        else
                                        {
                                            // For the undecided state, a trial creation decides
                                            // whether the element can become a topography.
                                            isCorrectType = Utilities.TryCreateTopographyFromElement(element);
                                        }
                                    }

                                    if (!isCorrectType)
                                    {
                                        // Returning here leaves ApplyChanges entirely, so
                                        // remaining files, the layer storage save and the window
                                        // close are skipped.
                                        transaction.RollBack();
                                        progressBarForm.Close();
                                        TaskDialog taskDialog = new TaskDialog(Translation.Dictionary.strWrongCategory);
                                        taskDialog.MainInstruction = Translation.Dictionary.strErrorCategory + rhinoObj.RevitCategory + Translation.Dictionary.strToElements;
                                        taskDialog.MainContent = Translation.Dictionary.strErrorTopography + rhinoObj.RevitCategory + Translation.Dictionary.strToElements;
                                        taskDialog.Show();
                                        return;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    // An element of a line object is rejected when its geometry has a solid with
                    // positive volume or any mesh; only curve-like geometry passes.
                    foreach (RhinoObject rhinoObj in rhinoObjectsToCheckLines)
                    {
                        if (rhinoObj.Shapes != null && rhinoObj.Shapes.Count > 0)
                        {
                            foreach (ElementId id in rhinoObj.Shapes)
                            {
                                try
                                {
                                    Element element = _doc.GetElement(id);
                                    Options geomOptions = new Options();
                                    GeometryElement geometryElement = element.get_Geometry(geomOptions);
                                    // Zero-volume solids do not count, so geometry made of curves
                                    // plus empty solids still passes.
                                    bool hasSolid = geometryElement
                                        .Where(x => x is Solid)
                                        .Cast<Solid>()
                                        .Any(x => x.Volume > 0);
                                    int meshCount = geometryElement.Count(x => x is Mesh);
                                    if (hasSolid || meshCount > 0)
                                    {
                                        // Rolls back this file's work, including the dissolved
                                        // groups, and leaves the method.
                                        transaction.RollBack();
                                        TaskDialog taskDialog = new TaskDialog(Translation.Dictionary.strWrongCategory);
                                        taskDialog.MainInstruction = Translation.Dictionary.strErrorLines;
                                        taskDialog.MainContent = Translation.Dictionary.strErrorLines;
                                        taskDialog.Show();
                                        return;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    List<ElementId> deleted = new List<ElementId>();
                    List<ElementId> shapes = new List<ElementId>();
                    // Ids of system toposolids created for this file.
                    List<ElementId> createdFloorsAndTopoSolids = new List<ElementId>();
                    List<RhinoObject> importAsFamilyRhinoObjects = new List<RhinoObject>();
                    BuiltInCategory revitCategoryToSet = BuiltInCategory.INVALID;
                    List<ElementId> createdDimensions = new List<ElementId>();
                    List<ElementId> createdLines = new List<ElementId>();
                    List<ElementId> otherElements = new List<ElementId>();
                    // When the source file is missing, rhinoModel stays null and that null is
                    // passed to CheckAndRestore.
                    File3dm rhinoModel = null;
                    if (File.Exists(filepath))
                    {
                        rhinoModel = File3dm.Read(filepath);
                    }
                    // Family-import objects lose their transform step when any current element is
                    // a DirectShape. Each changed object also gets its host, locations and restore
                    // check refreshed before rebuilding.
                    foreach (RhinoObject rhinoObj in rhinoObjects)
                    {
                        if (rhinoObj.ImportAsFamily)
                        {
                            foreach (ElementId id in rhinoObj.Shapes)
                            {
                                Element element = _doc.GetElement(id);
                                if (element is DirectShape)
                                {
                                    rhinoObj.isApplytransForm = false;
                                }
                            }
                            importAsFamilyRhinoObjects.Add(rhinoObj);
                        }
                        rhinoObj.Doc = _doc;
                        rhinoObj.SetHostId();
                        rhinoObj.SetLocations();
                        Utilities.CheckAndRestore(_doc, rhinoObj, rhinoModel);
                    }
                    // Family-import objects are removed from rhinoObjects so each changed object
                    // is rebuilt by exactly one of the two loops below.
                    foreach (var iafrh in importAsFamilyRhinoObjects)
                    {
                        rhinoObjects.Remove(iafrh);
                    }
                    // Denominator for progress; both loops add one per object. Example: 3 family
                    // objects and 5 others give 8.
                    int totalObjects = importAsFamilyRhinoObjects.Count + rhinoObjects.Count;
                    int processedObjects = 0;
                    foreach (RhinoObject rhinoObj in importAsFamilyRhinoObjects)
                    {
                        // FamilyForReplace holds a raw element id value; the symbol is found by
                        // matching that id among all family symbols, and fsToDuplicate is null
                        // when none matches.
                        ElementId FamilyId = new ElementId(rhinoObj.FamilyForReplace);
                        FilteredElementCollector collector1 = new FilteredElementCollector(_doc);
                        collector1.OfClass(typeof(FamilySymbol));
                        FamilySymbol? fsToDuplicate = null;
                        FamilySymbol? fs = null;
                        try
                        {
                            List<Element> elementList = collector1.Where(f => f.Id == FamilyId).ToList();
                            fsToDuplicate = elementList.FirstOrDefault() as FamilySymbol;
                            fs = fsToDuplicate;
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                        // A duplicate type is made under the next free name inside a
                        // subtransaction, and FamilyForReplace is updated to the new type's id.
                        // Any failure skips this object and leaves its elements as they are.
                        if (rhinoObj.IsDuplicate)
                        {
                            try
                            {
                                string duplicateName = Utilities.GetNextDuplicateSymbolName(fsToDuplicate);
                                SubTransaction subTransaction = new SubTransaction(_doc);
                                subTransaction.Start();
                                fs = fsToDuplicate.Duplicate(duplicateName) as FamilySymbol;
                                if (!fs.IsActive)
                                    fs.Activate();
                                rhinoObj.FamilyForReplace = fs.Id.Value;
                                subTransaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                continue;
                            }
                        }
                        // Cleared so this object's new instance ids can be collected and swapped
                        // into Shapes afterwards.
                        oldElementInRecreateGroup.Clear();
                        int count = 0;
                        rhinoObj.IsSetVisible = false;
                        rhinoObj.SetLocations();
                        double angleX = 0;
                        double angleY = 0;
                        double angleZBetween = 0;
                        // Without a reference element all three angles stay 0, so the extra Z
                        // rotation below has no effect.
                        if (refElement != null)
                        {
                            LocationHelper.GetRevitRotation(refElement, out angleX, out angleY, out angleZBetween);
                        }
                        // With a reference point from a dissolved group and transform allowed, the
                        // object's elements are transformed against that instance before their
                        // points are read; regenerating on both sides keeps geometry current.
                        if (refElement != null && rhinoObj.isApplytransForm)
                        {
                            _doc.Regenerate();
                            FamilyInstance InstanceOfGroupRef = (FamilyInstance)refElement;
                            FindCategoryByName(rhinoObj.RevitCategory);
                            ApplyTransformToElement(rhinoObj, InstanceOfGroupRef);
                            _doc.Regenerate();
                        }
                        // Each old element is measured, then deleted and replaced by an instance
                        // at its insert point on the old host or on the object's level. RotationsZ
                        // is read by position, so it needs at least as many entries as Shapes.
                        foreach (ElementId oldId in rhinoObj.Shapes)
                        {
                            Element oldElement = _doc.GetElement(oldId);
                            Level level = (Level)_doc.GetElement(rhinoObj.Level.Id);
                            Element oldHost = null;
                            double rotZ = rhinoObj.RotationsZ[count];
                            if (rhinoObj.FamilyInstanceHostId != null && rhinoObj.FamilyInstanceHostId != ElementId.InvalidElementId)
                            {
                                oldHost = _doc.GetElement(rhinoObj.FamilyInstanceHostId);
                            }
                            XYZ point1 = new XYZ(0, 0, 0);
                            point1 = LocationHelper.GetInsertPoint(oldElement);
                            count += 1;
                            double maxZ = LocationHelper.GetMaxZ(oldElement);
                            double minZ = LocationHelper.GetMinZ(oldElement);
                            double heightFromLevel = 0;
                            // Deleted only after its host, insert point and Z extent were read,
                            // since none of these can be read afterwards.
                            _doc.Delete(oldId);
                            // Offset of the new instance above its level taken from the old
                            // element's lowest point. Example: minZ 12.5 and level elevation 10
                            // give an offset of 2.5 in internal units.
                            heightFromLevel = minZ - level.Elevation;
                            if (!fs.IsActive)
                                fs.Activate();
                            FamilyInstance fi;
                            if (oldHost != null)
                                fi = _doc.Create.NewFamilyInstance(point1, fs, oldHost, StructuralType.UnknownFraming);
                            else
                                fi = _doc.Create.NewFamilyInstance(point1, fs, level, StructuralType.UnknownFraming);
                            // Regenerated before the elevation parameter is read so the new
                            // instance's values are current.
                            _doc.Regenerate();
                            Parameter offsetParam = fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                            if (!offsetParam.IsReadOnly)
                                offsetParam.Set(heightFromLevel);
                            // Rotation axis is the vertical line through the insert point.
                            // Existing families turn by the stored angle plus the reference Z
                            // angle. New families turn by the difference from the first stored
                            // angle. Example: RotationsZ of 0.5 and 1.2 give 0 and 0.7 radians.
                            Line line = Line.CreateBound(point1, point1 + new XYZ(0, 0, 1));
                            if (!rhinoObj.IsNewFamily)
                            {
                                ElementTransformUtils.RotateElement(_doc, fi.Id, line, rotZ);
                                ElementTransformUtils.RotateElement(_doc, fi.Id, line, angleZBetween);
                            }
                            else
                            {
                                var tempZ = rhinoObj.RotationsZ.FirstOrDefault();
                                ElementTransformUtils.RotateElement(_doc, fi.Id, line, rotZ - tempZ);
                            }
                            oldElementInRecreateGroup.Add(fi.Id);
                        }
                        // Shapes now lists the new instances in the same order as before.
                        rhinoObj.Shapes.Clear();
                        rhinoObj.Shapes.AddRange(oldElementInRecreateGroup);
                        oldElementInRecreateGroup.Clear();
                        processedObjects += 1;

                        progressBarForm.Text = Path.GetFileName(filepath) + Translation.Dictionary.strImported;
                        // Example: with 8 objects in total, after 4 the bar shows ceil(4 × 95 / 8)
                        // = ceil(47.5) = 48.
                        progressBarForm.progressBar.Value = (int)Math.Ceiling(processedObjects * 95.0 / totalObjects);
                    }
                    foreach (RhinoObject rhinoObj in rhinoObjects)
                    {
                        oldElementInRecreateGroup.Clear();
                        deleted.Clear();
                        // The object's category name must be in CategoriesList, otherwise reading
                        // BuildInCategory on the null result throws.
                        BuiltInCategory buildInCategory = CategoriesList.Where(x => x.Name == rhinoObj.RevitCategory).FirstOrDefault().BuildInCategory;
                        if (revitCategoryToSet == BuiltInCategory.INVALID)
                        {
                            revitCategoryToSet = buildInCategory;
                        }
                        // Only objects that have exactly one stored geometry per shape are
                        // rebuilt. A null GeomObjects is skipped.
                        if (rhinoObj.GeomObjects == null || rhinoObj.Shapes.Count != rhinoObj.GeomObjects.Count || rhinoObj.GeomObjects.Count == 0)
                        {
                            continue;
                        }
                        if (rhinoObj.Shapes != null && rhinoObj.Shapes.Count > 0)
                        {
                            List<ElementId> oldIds = rhinoObj.Shapes;
                            if (buildInCategory != BuiltInCategory.OST_GenericModel)
                            {
                                if (rhinoObj.GeomObjects == null || rhinoObj.GeomObjects.Count == 0)
                                {
                                    rhinoObj.GeomObjects = new List<ShapeGeom>();
                                    oldElementInRecreateGroup.Clear();
                                    deleted.Clear();
                                    foreach (var id1 in oldIds)
                                    {
                                        ShapeGeom geomObject = new ShapeGeom();
                                        geomObject.ShapeId = id1;
                                        geomObject.GeometryObjects = Utilities.GetGeometryObjects(id1);
                                        rhinoObj.GeomObjects.Add(geomObject);
                                        rhinoObj.isApplytransForm = false;
                                    }
                                }
                            }
                            // Regenerates so the element lookups below read current geometry.
                            _doc.Regenerate();
                            int i1 = 0;
                            // Re-pairs stored geometry with shapes by position: a shape id with no
                            // matching entry takes over the entry at the same index. Example:
                            // Shapes A, B with entries keyed A, X re-key the second entry to B.
                            foreach (ElementId id in rhinoObj.Shapes)
                            {
                                if (rhinoObj.GeomObjects.Where(x => x.ShapeId == id).Count() == 0)
                                {
                                    rhinoObj.GeomObjects[i1].ShapeId = id;
                                }
                                i1++;
                            }
                            i1 = 0;
                            foreach (ElementId id1 in rhinoObj.Shapes)
                            {
                                Element element = _doc.GetElement(id1);
                                string caseName = rhinoObj.FileName;
                                string caseFilePath = rhinoObj.FilePath;
                                int groupNumber = rhinoObj.GroupNumber;
                                string caseId = rhinoObj.DefinitionId.ToString();
                                string caseobjName = rhinoObj.Name;
                                string caseNameLayer = rhinoObj.Layer;
                                string caseCreteria = rhinoObj.Category;
                                string caseUnitSystem = rhinoObj.UnitSystem;
                                // Topography, system-family floors and system-family toposolids
                                // become system elements; any other category is rebuilt as a
                                // DirectShape of that category from its stored geometry.
                                if (!(buildInCategory == BuiltInCategory.OST_Topography || (buildInCategory == BuiltInCategory.OST_Floors && rhinoObj.IsApplySystemFamimly) || ((int)buildInCategory == toposolidCategoryId && rhinoObj.IsApplySystemFamimly)))
                                {
                                    ProgressBarLabel = Translation.Dictionary.strDeleteDuplicate;
                                    OnPropertyChanged("ProgressBarLabel");
                                    // The old id is recorded for removal from Shapes. The stored
                                    // entry is re-keyed to the new DirectShape so the next run
                                    // pairs them, the level parameter is set when present, and the
                                    // old element is deleted.
                                    deleted.Add(id1);
                                    List<GeometryObject> geometryObjects = rhinoObj.GeomObjects.Where(x => x.ShapeId == id1).FirstOrDefault().GeometryObjects.ToList();
                                    DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(buildInCategory));
                                    ds.SetShape(geometryObjects);
                                    ShapeGeom? existingShapeGeom = rhinoObj.GeomObjects.Where(x => x.ShapeId == id1).FirstOrDefault();
                                    existingShapeGeom.ShapeId = ds.Id;
                                    Parameter icon = ds.get_Parameter((BuiltInParameter)levelParameterId);
                                    if (icon != null)
                                        icon.Set(rhinoObj.Level.Id);
                                    double correction = rhinoObj.LevelCorrection;
                                    oldElementInRecreateGroup.Add(ds.Id);
                                    _doc.Regenerate();
                                    _doc.Delete(id1);
                                    _doc.Regenerate();
                                }
                                else
                                {
                                    // Builds a topography surface from the element, falling back
                                    // to the object's own data. For toposolid objects the
                                    // transaction is committed while GeometryAnalyzer builds a
                                    // Toposolid of the chosen type, then restarted. The surface is
                                    // deleted if a Toposolid results; otherwise it is kept.
                                    if (buildInCategory == BuiltInCategory.OST_Topography || ((int)buildInCategory == toposolidCategoryId && rhinoObj.IsApplySystemFamimly))
                                    {
                                        try
                                        {
                                            if (!GeometryChecker.CheckTriangle(element))
                                            {
                                                continue;
                                            }
                                            progressBarForm.Text = Path.GetFileName(filepath) + Translation.Dictionary.strTopoSolidCreate;
                                            double heightDifference = 0;
                                            List<XYZ> points = new List<XYZ>();
                                            XYZ refPt = new XYZ(0, 0, 0);
                                            if (rhinoObj.Locations != null && rhinoObj.Locations.Count > 0)
                                            {
                                                XYZ locationRhinoObj = rhinoObj.Locations[i1];
                                            }
                                            else
                                            {
                                                XYZ locationAtRevit = LocationHelper.GetInsertPoint(element);
                                            }
                                            if (rhinoObj.Locations != null && rhinoObj.Locations.Count > 0)
                                            {
                                                XYZ locationRhinoObj = rhinoObj.Locations[i1];
                                            }
                                            TopographySurface toposolid = Utilities.CreateTopographyFromElement(element);
                                            if (toposolid == null)
                                                toposolid = Utilities.CreateTopographyFromRhinoObj(rhinoObj);
                                            Parameter commentParameter = toposolid.get_Parameter((BuiltInParameter)levelParameterId);
                                            if (commentParameter != null)
                                                commentParameter.Set(commentParameter.Id);
                                            ElementId? newId = toposolid.Id;
                                            if (rhinoObj.IsTopoSolid)
                                            {
                                                transaction.Commit();
                                                Element element111 = _doc.GetElement(id1);
                                                GeometryAnalyzer analyzer = new GeometryAnalyzer(_doc, element111);
                                                Toposolid geomToposolid = analyzer.GetToposolid(rhinoObj.TopoSolidTypeId, rhinoObj.Level);
                                                transaction.Start();
                                                if (geomToposolid != null)
                                                {
                                                    newId = geomToposolid.Id;
                                                    _doc.Delete(toposolid.Id);
                                                }
                                            }
                                            createdFloorsAndTopoSolids.Add(newId);
                                            oldElementInRecreateGroup.Add(newId);
                                            _doc.Regenerate();
                                            Element createdTopoSolidFamily = _doc.GetElement(newId);
                                            XYZ point_AtRevit = LocationHelper.GetInsertPoint(element);
                                            XYZ point_createdTopoSolidFamily = LocationHelper.GetInsertPoint(createdTopoSolidFamily);
                                            // Moves the new element vertically by the height gap
                                            // between the old and new elements so they sit at the
                                            // same height; a zero gap leaves it in place.
                                            heightDifference = LocationHelper.GetHeightDifference(element, createdTopoSolidFamily);
                                            if (heightDifference != 0)
                                            {
                                                ElementTransformUtils.MoveElement(_doc, createdTopoSolidFamily.Id, new XYZ(0, 0, heightDifference));
                                            }
                                            // The old element is removed and its id recorded so
                                            // Shapes drops it below.
                                            _doc.Delete(id1);
                                            deleted.Add(id1);
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any failure here rolls back this file's whole
                                            // transaction and leaves the method without processing
                                            // later files.
                                            transaction.RollBack();
                                            progressBarForm.Close();
                                            TaskDialog taskDialog1 = new TaskDialog(Translation.Dictionary.strCreateError);
                                            taskDialog1.MainInstruction = ex.Message;
                                            taskDialog1.MainContent = ex.Message;
                                            taskDialog1.Show();
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // Floor creation also runs with the transaction committed:
                                        // GeometryAnalyzer is tried first, then GeometryConverter
                                        // on the first stored geometry object. If both return null
                                        // the old element stays and nothing is added.
                                        if (buildInCategory == BuiltInCategory.OST_Floors && rhinoObj.IsApplySystemFamimly)
                                        {
                                            try
                                            {
                                                if (!GeometryChecker.CheckTriangle(element))
                                                {
                                                    continue;
                                                }
                                                progressBarForm.Text = Path.GetFileName(filepath) + Translation.Dictionary.strFloorCreate;
                                                double heightDifference = 0;
                                                Element? element11 = _doc.GetElement(id1);
                                                transaction.Commit();
                                                GeometryAnalyzer analyzer = new GeometryAnalyzer(_doc, element11);
                                                FloorType floorType = _doc.GetElement(rhinoObj.TopoSolidTypeId) as FloorType;
                                                Floor floor = null;
                                                if (floor == null && rhinoObj.GeomObjects != null && rhinoObj.GeomObjects.Count > 0)
                                                {
                                                    floor = analyzer.GetFloor(floorType, rhinoObj.Level);
                                                }
                                                if (floor == null)
                                                {
                                                    _geometryConverter = new GeometryConverter.GeometryConverter(_doc, rhinoObj.GeomObjects.FirstOrDefault().GeometryObjects.FirstOrDefault());
                                                    floor = _geometryConverter.TryCreateFloor(floorType, rhinoObj.Level, progressBarForm.progressBar);
                                                }
                                                transaction.Start();
                                                if (floor != null)
                                                {
                                                    oldElementInRecreateGroup.Add(floor.Id);
                                                    _doc.Regenerate();
                                                    Element floorRevit = _doc.GetElement(floor.Id);
                                                    XYZ point_AtRevit = LocationHelper.GetInsertPoint(element);
                                                    XYZ point_AtRhino = LocationHelper.GetInsertPoint(floorRevit);
                                                    // Moves the new floor by the height gap so it sits
                                                    // at the old element's height; zero leaves it
                                                    // unmoved.
                                                    heightDifference = LocationHelper.GetHeightDifference(element, floorRevit);
                                                    point_AtRevit = new XYZ(point_AtRevit.X, point_AtRevit.Y, point_AtRevit.Z - heightDifference);

                                                    if (heightDifference != 0)
                                                    {
                                                        ElementTransformUtils.MoveElement(_doc, floorRevit.Id, new XYZ(0, 0, heightDifference));
                                                    }
                                                    deleted.Add(id1);
                                                    _doc.Delete(id1);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Rolls back only when a transaction is open,
                                                // because the failure may happen between the Commit
                                                // and the next Start, when there is nothing to roll
                                                // back.
                                                if (_doc.IsModifiable == true)
                                                {
                                                    transaction.RollBack();
                                                    progressBarForm.Close();
                                                }
                                                TaskDialog taskDialog1 = new TaskDialog(Translation.Dictionary.strWrongCategory);
                                                taskDialog1.MainInstruction = Translation.Dictionary.strFloorError;
                                                taskDialog1.Show();
                                                return;
                                            }
                                        }
                                    }
                                }
                                i1++;
                            }
                        }
                        // Replaced ids are dropped and new ones appended; elements skipped by the
                        // triangle checks remain in Shapes.
                        rhinoObj.Shapes.RemoveAll(x => deleted.Contains(x));
                        rhinoObj.Shapes.AddRange(oldElementInRecreateGroup);
                        // Rebuilt elements get the dissolved group's reference transform, after
                        // their replacement rather than before as in the family loop.
                        if (refElement != null && rhinoObj.isApplytransForm)
                        {
                            FamilyInstance InstanceOfGroupRef = (FamilyInstance)refElement;
                            FindCategoryByName(rhinoObj.RevitCategory);
                            ApplyTransformToElement(rhinoObj, InstanceOfGroupRef);
                        }
                        processedObjects += 1;
                        progressBarForm.progressBar.Value = (int)Math.Ceiling(processedObjects * 95.0 / totalObjects);
                    }
                    // Every source file of this run's objects; each is grouped or centred
                    // separately below.
                    List<string> filepathListCurrent = allRhinoObjectsFromGH.Select(x => x.FilePath).Distinct().ToList();
                    rhinoObjects.AddRange(importAsFamilyRhinoObjects);
                    // Перегенерация документа
                    _doc.Regenerate();
                    // Ends the main rebuild; from here each object's ids and parameters are
                    // written in a transaction of their own.
                    transaction.Commit();
                    progressBarForm.Text = Path.GetFileName(filepath) + Translation.Dictionary.strGeneration;
                    ProgressBarLabel = Translation.Dictionary.strPostProccess;
                    OnPropertyChanged("ProgressBarLabel");
                    progressBarForm.progressBar.Value = 95;
                    OnPropertyChanged("CurrentProgress");

                    // Materials and graphic styles are applied when replacement is requested and
                    // import is not disabled. The name is the display colour name with a _Revit
                    // suffix, or the chosen material's name in manual mode.
                    foreach (RhinoObject rhinoObj in allRhinoObjectsFromGH)
                    {
                        if ((rhinoObj.IsReplaceMaterial || rhinoObj.IsReplaceGraphicsStyle) && rhinoObj.ImportMaterialAs != ImportMaterialAs.Not_Import)
                        {
                            string newMaterialName = $"{rhinoObj.GetColorName(rhinoObj.RhinoDisplayColor)}_Revit";
                            if (rhinoObj.ImportMaterialAs == ImportMaterialAs.By_Manually && rhinoObj.Material != null)
                            {
                                newMaterialName = rhinoObj.Material.Name;
                            }
                            ApplyMaterialAndStyle(rhinoObj, newMaterialName);
                        }
                        int i = 0;
                        // Duplicate ids are removed before pairing, because Shapes is matched to
                        // RhinoIds by index. Missing elements still advance the index to keep the
                        // pairing.
                        rhinoObj.Shapes = rhinoObj.Shapes.Distinct().ToList();
                        transaction.Start();
                        foreach (ElementId id in rhinoObj.Shapes)
                        {
                            Element element = _doc.GetElement(id);
                            if (element != null)
                            {
                                Utilities.StoreRhinoIdToElement(_doc, element.Id, rhinoObj.RhinoIds[i]);
                            }
                            i++;
                        }
                        // Генерация документа
                        _doc.Regenerate();
                        // Revit parameters are written only in normal mode; restore mode leaves
                        // them unchanged.
                        if (rhinoRestoredObjects == null)
                            SetRevitParameters(rhinoObj);
                        transaction.Commit();
                    }
                    // Opens the transaction for the grouping phase, which commits and restarts it
                    // several times.
                    transaction.Start();
                    if (refPointInput != null)
                    {
                        foreach (var item in allRhinoObjectsFromGH)
                        {
                            bool type = item.IsEnabled;
                        }
                    }
                    progressBarForm.progressBar.Value = 100;
                    OnPropertyChanged("CurrentProgress");
                    new FilteredElementCollector(_doc);
                    // Default family type of Planting, used later only for a temporary instance
                    // that is created and deleted during grouping.
                    Category createGroupCategory = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Planting);
                    familyId = _doc.GetDefaultFamilyTypeId(createGroupCategory.Id);
                    FamilySymbol symbol = _doc.GetElement(familyId) as FamilySymbol;
                    // Each file is grouped when GetIsGroup says so or IsForceGroup is true. All
                    // shapes are gathered, but only visible objects' shapes become group members,
                    // and every object records whether it is grouped.
                    foreach (var filepath1 in filepathListCurrent)
                    {
                        bool isGroupReally = false;
                        isGroupReally = GetIsGroup(filepath1, obj);
                        if (IsForceGroup == true)
                            isGroupReally = true;
                        List<ElementId> groupinfamresult = new List<ElementId>();
                        shapes = new List<ElementId>();
                        List<RhinoObject> rhinoObjectsInCurrentFilePath = allRhinoObjectsFromGH.Where(x => x.FilePath == filepath1).ToList();

                        foreach (RhinoObject rhinoObjInCurrentFilePath in rhinoObjectsInCurrentFilePath)
                        {
                            if (rhinoObjInCurrentFilePath.Shapes != null && rhinoObjInCurrentFilePath.Shapes.Count > 0)
                                shapes.AddRange(rhinoObjInCurrentFilePath.Shapes);
                            if (rhinoObjInCurrentFilePath.Shapes != null && rhinoObjInCurrentFilePath.Shapes.Count > 0 && rhinoObjInCurrentFilePath.Visisbility)
                            {
                                groupinfamresult.AddRange(rhinoObjInCurrentFilePath.Shapes);
                            }
                            if (isGroupReally)
                            {
                                rhinoObjInCurrentFilePath.isGrouped = true;
                            }
                            else
                            {
                                rhinoObjInCurrentFilePath.isGrouped = false;
                            }
                        }
                        if (isGroupReally)
                        {
                            otherElements = oldShapesDict.Where(pair => Path.GetFileName(pair.Value) == filepath1).Select(pair => pair.Key).ToList();
                            // The level of the file's first object hosts the reference point and
                            // the temporary instance.
                            Level currentLevel = (Level)_doc.GetElement(rhinoObjectsInCurrentFilePath.FirstOrDefault().Level.Id);
                            transaction.Commit();
                            FamilySymbol referencePointBlock = Utilities.GetRhinoReferencePoint();
                            transaction.Start();
                            // Если референс поинт отсутствует
                            if (refElement == null)
                            {
                                transaction.Commit();
                                transaction.Start();
                                // The new reference point is placed at the origin of the first
                                // object of the whole run.
                                createdCentralPointXYZ = allRhinoObjectsFromGH.FirstOrDefault().OriginPoint;

                                if (!referencePointBlock.IsActive)
                                    referencePointBlock.Activate();
                                FamilyInstance OriginpointInstance = _doc.Create.NewFamilyInstance(createdCentralPointXYZ, referencePointBlock, currentLevel, StructuralType.UnknownFraming);
                                Parameter heightParam = OriginpointInstance.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                                // The elevation offset is set to the origin's Z above the level,
                                // because the level placement alone puts the instance at the level height.
                                if (!heightParam.IsReadOnly)
                                    heightParam.Set(createdCentralPointXYZ.Z - currentLevel.Elevation);
                                // Переназначение refElement на вставленный референс поинт
                                refElement = OriginpointInstance;
                                groupinfamresult.Add(OriginpointInstance.Id);
                            }
                            else
                            {
                                groupinfamresult.Add(refElement.Id);
                            }

                            // Hidden objects of this file refresh their host and locations, are
                            // disabled, and lose their elements, so they are left out of the new
                            // group.
                            foreach (RhinoObject rhinoObjInCurrentFilePath in objectsToDuplicateInCurrentRecreate)
                            {
                                if (rhinoObjInCurrentFilePath.FilePath == filepath1)
                                {
                                    rhinoObjInCurrentFilePath.CentralPoint = createdCentralPointXYZ;
                                    rhinoObjInCurrentFilePath.Doc = _doc;
                                    rhinoObjInCurrentFilePath.SetHostId();
                                    rhinoObjInCurrentFilePath.SetLocations();
                                    rhinoObjInCurrentFilePath.IsEnabled = false;
                                    foreach (var id in rhinoObjInCurrentFilePath.Shapes)
                                    {
                                        Element e = _doc.GetElement(id);
                                        if (e != null)
                                            _doc.Delete(id);
                                    }
                                }
                            }
                            // When Planting has no default type, the first category that has one
                            // supplies the symbol.
                            if (symbol == null)
                            {
                                // Ищем первую категорию, у которой есть семейство по умолчанию
                                foreach (var defaultCategory in _doc.Settings.Categories)
                                {
                                    Category categoryToDefault = (Category)defaultCategory;
                                    createGroupCategory = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Mass);
                                    familyId = _doc.GetDefaultFamilyTypeId(categoryToDefault.Id);
                                    symbol = _doc.GetElement(familyId) as FamilySymbol;
                                    if (symbol != null)
                                        break;
                                }
                            }
                            // Активируем символ для создания группы
                            if (!symbol.IsActive)
                                symbol.Activate();
                            transaction.Commit();
                            transaction.Start();
                            // Создаем группу
                            group = _doc.Create.NewGroup(groupinfamresult);
                            string baseName = Path.GetFileNameWithoutExtension(filepath1);
                            string groupTypeName = baseName;

                            var existingGroupTypes = new FilteredElementCollector(_doc).OfClass(typeof(GroupType));

                            HashSet<string> existingNames = existingGroupTypes
                                .Cast<GroupType>()
                                .Select(gt => gt.Name)
                                .ToHashSet();

                            int ii = 1;
                            while (existingNames.Contains(groupTypeName))
                            {
                                groupTypeName = $"{baseName}_{ii}";
                                ii++;
                            }


                            group.GroupType.Name = groupTypeName;

                            // Group parameters come from the workset and comment dictionaries for
                            // this file path.
                            Utilities.SetGroupParameters(IsWorkSetsEnabled, group, filepath1, WorksetFilesDictionary, CommentFilesDictionary);

                            transaction.Commit();
                            transaction.Start();
                            // Чтобы Revit не расформировал группу делаем фейковый инстанс и сразу удаем его
                            FamilyInstance sampleGroupInstance = _doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), symbol, currentLevel, StructuralType.UnknownFraming);
                            _doc.Regenerate();
                            transaction.Commit();
                            transaction.Start();
                            // Deleted in a new transaction after the one that created it was
                            // committed.
                            _doc.Delete(sampleGroupInstance.Id);
                            // The group's reference point is recorded on every object of the file,
                            // and its location becomes the file's central point.
                            FamilyInstance referencePoint = Utilities.GetGroupReferencePoint(group);
                            foreach (RhinoObject rhinoObjInCurrentFilePath in rhinoObjectsInCurrentFilePath)
                            {
                                rhinoObjInCurrentFilePath.RhinoReferenceId = referencePoint.Id;
                            }
                            //Setting central point for rhino objects
                            LocationPoint locationPoint = referencePoint.Location as LocationPoint;
                            createdCentralPointXYZ = locationPoint.Point;
                        }
                        else
                        {
                            // Without grouping, the central point is computed from the visible
                            // objects' ids and no reference point is added.
                            createdCentralPointXYZ = Utilities.GetRhinoCentralPoint(groupinfamresult);
                            foreach (RhinoObject rhinoObjInCurrentFilePath in rhinoObjectsInCurrentFilePath)
                            {
                                rhinoObjInCurrentFilePath.CentralPoint = createdCentralPointXYZ;

                                foreach (RhinoObject rhinoObjInCurrentFilePath1 in objectsToDuplicateInCurrentRecreate)
                                {
                                    if (rhinoObjInCurrentFilePath1.FilePath == filepath1)
                                    {
                                        rhinoObjInCurrentFilePath1.CentralPoint = createdCentralPointXYZ;
                                        rhinoObjInCurrentFilePath1.IsEnabled = false;
                                        foreach (var id in rhinoObjInCurrentFilePath1.Shapes)
                                        {
                                            Element e = _doc.GetElement(id);
                                            if (e != null)
                                                _doc.Delete(id);
                                        }
                                    }
                                }
                            }
                        }

                        // All objects of the file end with the final central point of this branch.
                        foreach (RhinoObject rhinoObjInCurrentFilePath in rhinoObjectsInCurrentFilePath)
                        {
                            rhinoObjInCurrentFilePath.CentralPoint = createdCentralPointXYZ;
                        }
                    }
                    _doc.Regenerate();
                    // Visible objects re-read hosts and locations after the grouping changes.
                    foreach (var item in allRhinoObjectsFromGH)
                    {
                        if (item.Visisbility)
                        {
                            item.Doc = _doc;
                            item.SetHostId();
                            item.SetLocations();
                        }
                    }
                    // Clears the transform and visibility flags so they are not applied again, and
                    // stores each object's ids on its final elements by index.
                    foreach (RhinoObject rhinoObj1 in allRhinoObjectsFromGH)
                    {
                        rhinoObj1.isApplytransForm = false;
                        rhinoObj1.IsSetVisible = false;
                        int i = 0;
                        foreach (ElementId id in rhinoObj1.Shapes)
                        {
                            Element element = _doc.GetElement(id);
                            if (element != null)
                            {
                                Utilities.StoreRhinoIdToElement(_doc, element.Id, rhinoObj1.RhinoIds[i]);
                            }
                            i++;
                        }
                    }
                    // In normal mode the changed flags are cleared so the next apply skips these
                    // objects.
                    if (rhinoRestoredObjects == null)
                    {
                        _doc.Regenerate();
                        foreach (var rhObj in allRhinoObjectsFromGH)
                        {
                            rhObj.IsChanged = false;
                        }
                    }
                    transaction.Commit();
                    if (rhinoRestoredObjects == null)
                    {
                        // Similar groups are rebuilt only when an old matching group existed and a
                        // new group was made. If no new group was made, the old group type is
                        // deleted once no instances of it remain.
                        if (groupsToRecreate != null && groupsToRecreate.Count > 0 && group != null)
                        {
                            transaction.Start();
                            RecreateGroups(groupsToRecreate, group);
                            transaction.Commit();
                        }
                        else
                        {
                            // The old group type is deleted only when it has no group instances
                            // left.
                            if (groupType != null && groupType.Groups.IsEmpty)
                            {
                                transaction.Start();
                                _doc.Delete(groupType.Id);
                                transaction.Commit();
                            }
                        }
                    }


                    // In restore mode fileLayers is still empty, so nothing is added for storage.
                    layersWithElements.AddRange(fileLayers);
                    progressBarForm.Close();
                }
                catch (Exception ex)
                {
                    // A failure in one file is reported and the loop goes on to the next file;
                    // rollback happens only when a transaction is open at that moment.
                    string stackTrace = ex.Message;
                    if (_doc.IsModifiable == true)
                    {
                        transaction.RollBack();
                    }
                    progressBarForm.Close();
                    System.Windows.Forms.MessageBox.Show(ex.Message, Translation.Dictionary.strCriticalError);
                }
            }
            // In normal mode the collected layer data is written to data storage in a separate
            // transaction, then the transaction group is stopped and the view closed.
            if (rhinoRestoredObjects == null)
            {
                Transaction transactionds = new Transaction(_doc, Properties.Settings.Default.transactionName);
                transactionds.Start();
                _doc.Regenerate();
                Utilities.StoreObjectsToDataStorage(_doc, layersWithElements);
                transactionds.Commit();
                IsCloseButtonClicked = false;
                StopTransactionGroup();
                if (obj != null)
                    obj.Close();
            }
        }
        catch (Exception ex1)
        {
            // Catches failures outside the per-file handler and shows the stack trace, or the
            // message when the trace is empty.
            TaskDialog taskDialog = new TaskDialog(Translation.Dictionary.strCreateError);
            taskDialog.MainInstruction = ex1.Message;
            taskDialog.MainContent = string.IsNullOrEmpty(ex1.StackTrace) ? ex1.Message : ex1.StackTrace;
            taskDialog.Show();
        }
    }
}
