/*
 * Reads a Rhino .3dm file, turns visible objects on visible layers into Revit DirectShape elements
 * inside one transaction, and returns a tree of LayerElement nodes for the import grid.
 * ConvertRhinoObjectToRevit first reconciles a caller-supplied list of RhinoObject records with
 * the ids found in the file. It then walks the file objects, reusing or creating one record per
 * object and filling its shape ids, geometry entries and rotation lists. Points and curves are
 * converted directly, while block instances, breps, extrusions, meshes and other geometry go
 * through export files, a Revit solid builder, the Revit ShapeImporter or a temporary 3DM import.
 * The method sets the class fields Factor, PointFactor and _model, and writes into the document
 * held in _doc. After the loop the records receive group numbers, coordinates, levels and stored
 * Rhino ids, and the file's layer hierarchy is mirrored into the returned nodes, which are then
 * pruned and sorted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS;
using Arc = Rhino.Geometry.Arc;
using Brep = Rhino.Geometry.Brep;
using Curve = Rhino.Geometry.Curve;
using Extrusion = Rhino.Geometry.Extrusion;
using Mesh = Rhino.Geometry.Mesh;
using Surface = Rhino.Geometry.Surface;
using ObjectColorSource = Rhino.DocObjects.ObjectColorSource;
using Utilities = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.Utilities;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public partial class RhinoToRevitConverter
    {
        /// <summary>
        /// Converts one Rhino file and returns its root layer nodes. unitSystem picks the scale
        /// factor and export unit, and level is assigned to the records and to block shapes.
        /// rhinoObjects is the previous record list; null means a first import, which also makes
        /// every node default to Generic Model. IsShared turns on shared-coordinate placement, and
        /// CategoriesList seeds each node's category grid. SelectedLayersId, when not null, limits
        /// conversion to those layers. A missing file shows a dialog and returns an empty list
        /// before any transaction is opened.
        /// </summary>
        public IList<LayerElement> ConvertRhinoObjectToRevit(string rhinoFilePath, string unitSystem, Level level, List<RhinoObject> rhinoObjects, bool IsShared, ObservableCollection<CategoryInstance> CategoriesList, List<Guid> SelectedLayersId)
        {

            // Record that the current file object is attached to; it is reset to null for every
            // object and then filled by one of the lookups or by a newly built record.
            RhinoObject? rhinoObject = null;
            // When the caller passes a list, RhinoObjects refers to that same list, so the
            // pruning, clearing and additions below change the caller's list too; otherwise it
            // starts empty.
            List<RhinoObject> RhinoObjects = new();
            if (rhinoObjects != null)
            {
                RhinoObjects = rhinoObjects;
            }

            // Root layer nodes handed back to the caller; only top-level layers are added here,
            // and deeper layers hang under them.
            List<LayerElement> rhinoModelData = new();
          

            // Per-object buffers that are reinitialised for every file object and merged into the
            // record at the end of its iteration. RotationsTest collects Z angles, RotationsX the
            // X angles and RotationsY the Y angles.
            List<ElementId> directShapes = new();
            List<ShapeGeom> GeomObjects = new();
            List<double> RotationsTest = new();
            List<double> RotationsX = new();
            List<double> RotationsY = new();
            // Members of a multi-object block definition, already moved by the instance transform;
            // this list is non-empty only for such instance references, and that is what routes an
            // object to the block branch.
            List<Rhino.Geometry.GeometryBase> GeomitryObjects = new();
            // Geometry being converted; it starts as the file object's geometry and is replaced by
            // the member geometry when a block has a single brep, extrusion or mesh member.
            Rhino.Geometry.GeometryBase Geometry = null;
            // True while the record for the current object was built in this iteration and has not
            // yet been added to RhinoObjects.
            bool _isAddNewRhinoObject = false;
            // Block rotation angles in radians. They are reset to 0 for each object and assigned
            // only when a block definition is first added to the direct shape library.
            double rotationX = 0, rotationY = 0, rotationZ = 0;
            // Unit system passed to the export helpers; every case of the unit switch assigns it
            // before any use.
            Rhino.UnitSystem rhinoUnitSystem;
            var progressBar = new ProgessBarForm();
            

            // Stops early with a dialog, so no Revit change happens and the caller receives an
            // empty tree.
            if (!File.Exists(rhinoFilePath))
            {
                TaskDialog taskDialog = new TaskDialog("File Not Exists");
                taskDialog.MainInstruction = "File in Path: " + rhinoFilePath + " Not Exists";
                taskDialog.MainContent = "Pleases Set a Valid Rhino File Path to Open.";
                taskDialog.Show();
                return rhinoModelData;
            }
            
           
            // The file model is disposed when this block ends, and _model points at the same
            // instance while the block runs.
            using (var model = File3dm.Read(rhinoFilePath))
            {
                _model = model;
                // Each case sets Factor, the multiplier passed to the conversion helpers, and the
                // Rhino unit system used for exports, paired exactly as written. For example, "ft"
                // gives Factor 0.032808399 with Centimeters, and any unknown code falls back to
                // Factor 1 with Feet. Only the "cm" case sets PointFactor, so every other code
                // leaves that field unchanged.
                switch (unitSystem)
                {
                    case "m":
                        this.Factor = METER_TO_FEET;
                        rhinoUnitSystem = Rhino.UnitSystem.Meters;
                        break;
                    case "cm":
                        this.Factor = 0.0032808399;
                        this.PointFactor = 0.0032808399;
                        rhinoUnitSystem = Rhino.UnitSystem.Millimeters;
                        break;
                    case "mm":
                        this.Factor = METER_TO_FEET * 1000;
                        rhinoUnitSystem = Rhino.UnitSystem.Kilometers;
                        break;
                    case "in":
                        this.Factor = 0.32808399;
                        rhinoUnitSystem = Rhino.UnitSystem.Decimeters;
                        break;
                    case "ft":
                        this.Factor = 0.032808399;
                        rhinoUnitSystem = Rhino.UnitSystem.Centimeters;
                        break;
                    case "none":
                        rhinoUnitSystem = Rhino.UnitSystem.Feet;
                        this.Factor = 1;
                        break;
                    case "ftUS":
                        rhinoUnitSystem = Rhino.UnitSystem.Inches;
                        this.Factor = 0.0833333333;
                        break;
                    case "miUS":
                        rhinoUnitSystem = Rhino.UnitSystem.Miles;
                        this.Factor = 5280;
                        break;
                    default:
                        this.Factor = 1;
                        rhinoUnitSystem = Rhino.UnitSystem.Feet;
                        break;
                }
                // Ids of every object in the file, including hidden objects and block definition
                // members; the reconciliation below uses them to remove stale ids from the
                // records.
                var Ids = new List<Guid>();
                foreach (var currentObject in model.Objects)
                {
                    Ids.Add(currentObject.Id);
                }

                // The counting pass uses the same filters as the conversion loop, so the progress
                // maximum equals the number of objects the loop will attempt. A layer index that
                // FindIndex cannot resolve yields null, which fails the IsVisible check and
                // excludes the object.
                int count = 0;
                progressBar.progressBar.Minimum = 0;
                foreach (var currentObject in model.Objects.Where(x => !x.Attributes.IsInstanceDefinitionObject && x.Attributes.Visible))
                {
                    if (currentObject.Attributes.Visible == false) continue;
                    if (model.AllLayers.FindIndex(currentObject.Attributes.LayerIndex)?.IsVisible != true)
                        continue;
                    count = count + 1;
                }
                progressBar.Text = "Finding Object...";
                progressBar.progressBar.Maximum = count;
                progressBar.Show();
                progressBar.Activate();
                // Every Revit change in this call happens inside this one transaction:
                // DirectShapes, temporary 3DM imports and their deletion, and Rhino id storage.
                // Revit requires an open transaction for document changes, and this one is
                // committed only after the layer tree is built.
                var subTransaction = new Transaction(_doc, "Add Lines Style");
                FailureHandlingOptions options = subTransaction.GetFailureHandlingOptions();
              
                // The WarningSwallower preprocessor is set on the failure options before Start, so
                // it covers every change made in the transaction.
                options.SetFailuresPreprocessor(new WarningSwallower());
                subTransaction.SetFailureHandlingOptions(options);

                subTransaction.Start();
                // Records from an earlier import are reconciled with this file: any Rhino id that
                // no longer exists in the file is removed from its record.
                foreach (var rhinoObject1 in RhinoObjects)
                {
                    var idsForDelete = new List<Guid>();
                    foreach (var item in rhinoObject1.RhinoIds)
                    {
                        if (!Ids.Contains(item))
                        {
                            idsForDelete.Add(item);
                        }
                    }
                    rhinoObject1.RhinoIds.RemoveAll(x => idsForDelete.Contains(x));
                }



                // Records left without any Rhino id are dropped. The candidates are copied with
                // ToList first, because removing items from a List while enumerating that same
                // list throws.
                var WithoutParent = RhinoObjects.Where(x => x.RhinoIds.Count == 0).ToList();
                foreach (var item in WithoutParent)
                {
                    RhinoObjects.Remove(item);
                }
                // Cached shapes, geometry and rotations of the surviving records are cleared so
                // this run rebuilds them. Null collections are skipped here and are created later,
                // when needed, for each object.
                foreach (var rhinoObject1 in RhinoObjects)
                {
                    rhinoObject1.Shapes?.Clear();
                    rhinoObject1.GeomObjects?.Clear();
                    rhinoObject1.RotationsX?.Clear();
                    rhinoObject1.RotationsY?.Clear();
                    rhinoObject1.RotationsZ?.Clear();
                }

                // Main loop with one iteration per visible, non-block-member object on a visible
                // layer. Any exception inside the try ends only that object's iteration; the catch
                // still advances the progress bar.
                foreach (var currentObject in model.Objects.Where(x => !x.Attributes.IsInstanceDefinitionObject && x.Attributes.Visible))
                {
                    try
                    {
                        if (currentObject.Attributes.Visible == false) continue;
                        if (model.AllLayers.FindIndex(currentObject.Attributes.LayerIndex)?.IsVisible != true)
                            continue;


                        // Every piece of per-object state is reset, so shapes, rotations or block
                        // members from the previous object cannot leak into this one.
                        GeomitryObjects = new List<Rhino.Geometry.GeometryBase>();
                        _isAddNewRhinoObject = false;
                        rotationX = 0; rotationY = 0; rotationZ = 0;
                        RotationsTest = new List<double>();
                        RotationsX = new List<double>();
                        RotationsY = new List<double>();
                        directShapes = new List<ElementId>();
                        GeomObjects = new List<ShapeGeom>();
                        string Name = string.Empty;
                        string Layer = string.Empty;
                        Guid LayerId = Guid.Empty;
                        string category = string.Empty;
                        Guid DefinitionId = Guid.Empty;

                        Geometry = currentObject.Geometry;


                        // An unnamed object keeps an empty name, and that empty name still takes
                        // part in the layer-and-name lookup for point records.
                        if (!string.IsNullOrEmpty(currentObject.Name))
                        {
                            Name = currentObject.Name;
                        }


                        // Layer name and id are read by position in the layer table, treating
                        // LayerIndex as a list index.
                        Layer = model.AllLayers.ToList()[currentObject.Attributes.LayerIndex].Name;
                        LayerId = model.AllLayers.ToList()[currentObject.Attributes.LayerIndex].Id;


                        // The first matching pattern sets the category label for the object.
                        // Unlisted geometry, including instance references, gets an empty label,
                        // which the instance branch below may overwrite.
                        switch (Geometry)
                        {
                            case Rhino.Geometry.Point point:
                                category = "Points";
                                break;
                            case PointCloud pointCloud:
                                category = "PointCloud";
                                break;
                            case Curve curve:
                                category = "Curves";
                                break;
                            case Brep brep:
                                category = "Breps";
                                break;
                            case Extrusion extrusion:
                                category = "Extrusions";
                                break;
                            case Surface surface:
                                category = "Surfaces";
                                break;
                            case SubD subD:
                                category = "SubD";
                                break;
                            case Mesh mesh:
                                category = "Meshes";
                                break;
                            default:
                                category = String.Empty;
                                break;
                        }
                        // Searches the block definitions for one whose member ids contain this
                        // object's id. The loop stops at the first match and keeps the matched id;
                        // DefinitionId stays Guid.Empty when no definition lists the object.
                        if (model.AllInstanceDefinitions.Count > 0)
                        {
                            foreach (var instanceDefination in model.AllInstanceDefinitions)
                            {

                                var ids = instanceDefination.GetObjectIds();

                                DefinitionId = ids.ToList().Where(x => x == currentObject.Id).FirstOrDefault();
                                if (DefinitionId != Guid.Empty)
                                {
                                    break;


                                }
                            }

                            // For a block instance, DefinitionId falls back to the referenced
                            // definition's id. Through the definition lookup further down, this
                            // lets every instance of the same block share one record.
                            if (Geometry is Rhino.Geometry.InstanceReferenceGeometry instance)
                            {
                                category = "Instance Reference";
                                var instanceDefination = model.AllInstanceDefinitions.FindId(instance.ParentIdefId);
                                var name = instanceDefination.Id.ToString();

                                if (DefinitionId == Guid.Empty)
                                {
                                    DefinitionId = instanceDefination.Id;
                                }
                                // Member geometry is extracted and rotations are computed only
                                // when the DirectShape library has no entry keyed by the
                                // definition id string; otherwise Geometry stays the instance
                                // reference and the rotations stay 0.
                                var directshapelibrary = DirectShapeLibrary.GetDirectShapeLibrary(_doc);
                                if (!directshapelibrary.Contains(name))
                                {
                                    // Member ids that FindId cannot resolve come back as null and
                                    // are removed by OfType, so the member count includes only
                                    // resolvable objects.
                                    var objectsWithGeomitry = instanceDefination.GetObjectIds().Select(x => model.Objects.FindId(x)).OfType<File3dmObject>().ToList();
                                    File3dmObject? model1 = objectsWithGeomitry.FirstOrDefault();
                                    var Transform = instance.Xform;
                                    // Angles are taken from the instance transform and each is
                                    // shifted by -π. Example with an identity transform: M21 = M10
                                    // = M20 = 0 and M22 = M00 = 1, so atan2(0, 1) - π, atan2(0, 1)
                                    // - π and asin(0) - π all give -π.
                                    rotationZ = Math.Atan2(-Transform.M21, Transform.M22) - Math.PI;
                                    rotationY = Math.Atan2(Transform.M10, Transform.M00) - Math.PI;
                                    rotationX = Math.Asin(Transform.M20) - Math.PI;

                                    // A block whose only member is a brep, extrusion or mesh is
                                    // converted as that member: Geometry is replaced and moved by
                                    // the instance transform, then handled by the solid branch
                                    // further down. A block with several members instead collects
                                    // each transformed member for the block branch. A single
                                    // member of any other type leaves Geometry as the instance
                                    // reference with an empty member list, which also sends it to
                                    // the solid branch.
                                    if (model1 != null && objectsWithGeomitry.Count == 1 && (model1.Geometry is Rhino.Geometry.Extrusion || model1.Geometry is Rhino.Geometry.Mesh || model1.Geometry is Rhino.Geometry.Brep))
                                    {
                                        Geometry = model1.Geometry;
                                        Geometry.Transform(Transform);
                                    }
                                    else
                                    if (objectsWithGeomitry.Count > 1)
                                    {
                                        var brepsGeos = objectsWithGeomitry.Select(x => x.Geometry).ToList();
                                        foreach (var brep in brepsGeos)
                                        {

                                            brep.Transform(Transform);
                                            GeomitryObjects.Add(brep);
                                        }
                                    }
                                }


                            }
                        }
                        // Three lookups for an existing record run in turn, and a later match
                        // replaces an earlier one. The first matches by Rhino id, and a disabled
                        // record skips the object. The second matches by layer and name among
                        // point records, and a hidden record skips the object.
                        rhinoObject = null;
                        var rhinoIdsList1 = RhinoObjects.Count(x => x.RhinoIds.Contains(currentObject.Id));
                        if (rhinoIdsList1 > 0)
                        {
                            rhinoObject = RhinoObjects.Where(x => x.RhinoIds.Contains(currentObject.Id)).FirstOrDefault();
                            if (!rhinoObject.IsEnabled)
                                continue;

                        }
                        var rhinoObjectsListEnabledState = RhinoObjects.Count(x => x.Layer == Layer && x.Name == Name && x.IsPoint);
                        if (rhinoObjectsListEnabledState > 0)
                        {
                            rhinoObject = RhinoObjects.Where(x => x.Layer == Layer && x.Name == Name && x.IsPoint).FirstOrDefault();
                            if (!rhinoObject.Visisbility)
                                continue;

                        }
                        
                        // The definition lookup runs only when some record carries a DefinitionId,
                        // this object has one, and no record lists the object yet. A matching
                        // record gets the object's id appended, which gathers all instances of one
                        // block under that record.
                        var rhinoObjectsList = RhinoObjects.Count(x => x.DefinitionId != Guid.Empty) > 0 && DefinitionId != Guid.Empty && RhinoObjects.Count(x => x.RhinoIds.Contains(currentObject.Id)) == 0;
                        if (rhinoObjectsList)
                        {
                            rhinoObject = RhinoObjects.Where(x => x.DefinitionId.CompareTo(DefinitionId) == 0).FirstOrDefault();
                            if (rhinoObject != null)
                            {
                                rhinoObject.RhinoIds.Add(currentObject.Id);
                            }

                        }

                        // No record matched, so a new one is built with defaults: Generic Model as
                        // its Revit category, material by category, enabled and visible, and the
                        // object's id as its first Rhino id. It joins RhinoObjects only later,
                        // either once it has geometry or when its layer is not selected.
                        if (rhinoObject == null)
                        {
                            _isAddNewRhinoObject = true;
                            rhinoObject = new RhinoObject();
                            rhinoObject.Name = !string.IsNullOrEmpty(Name) ? Name : string.Empty;
                            rhinoObject.FileName = Path.GetFileName(rhinoFilePath);

                            rhinoObject.Layer = Layer;
                            rhinoObject.LayerId = LayerId;
                            rhinoObject.FilePath = rhinoFilePath;
                            rhinoObject.IsEnabled = true;
                            rhinoObject.IsRestored = false;
                            rhinoObject.Visisbility = true;
                            rhinoObject.Category = category;
                            rhinoObject.Shapes = new List<ElementId>();
                            rhinoObject.GeomObjects = new List<ShapeGeom>();
                            rhinoObject.RhinoIds = new List<Guid>();
                            rhinoObject.RhinoIds.Add(currentObject.Id);
                            rhinoObject.LevelCorrection = 0;
                            rhinoObject.Doc = _doc;
                            rhinoObject.Level = level;
                            rhinoObject.IsDuplicate = false;
                            rhinoObject.ImportMaterialAs = ImportMaterialAs.By_Category;
                            rhinoObject.RevitCategory =
                                _doc.Settings.Categories[BuiltInCategory.OST_GenericModel].Name;
                            // DefinitionId is stored only when it is set, so records for ordinary
                            // objects keep Guid.Empty and never match the definition lookup.
                            if (DefinitionId != Guid.Empty)
                            {
                                rhinoObject.DefinitionId = DefinitionId;
                            }
                            // Display colour follows the object's colour source. It uses the layer
                            // colour, the material preview colour (or the layer colour when the
                            // material index is -1), or the object colour for both the object and
                            // parent sources. Any other source leaves RhinoDisplayColor unset.
                            switch (currentObject.Attributes.ColorSource)
                            {
                                case ObjectColorSource.ColorFromLayer:
                                    rhinoObject.RhinoDisplayColor = model.AllLayers.FindIndex(currentObject.Attributes.LayerIndex).Color;
                                    break;
                                case ObjectColorSource.ColorFromMaterial:
                                    if (currentObject.Attributes.MaterialIndex != -1)
                                    {
                                        rhinoObject.RhinoDisplayColor = model.AllMaterials.FindIndex(currentObject.Attributes.MaterialIndex).PreviewColor;
                                    }
                                    else
                                    {
                                        rhinoObject.RhinoDisplayColor = model.AllLayers.FindIndex(currentObject.Attributes.LayerIndex).Color;
                                    }

                                    break;
                                case ObjectColorSource.ColorFromObject:
                                    rhinoObject.RhinoDisplayColor = currentObject.Attributes.ObjectColor;
                                    break;
                                case ObjectColorSource.ColorFromParent:
                                    rhinoObject.RhinoDisplayColor = currentObject.Attributes.ObjectColor;
                                    break;
                            }

                            // Line colour always comes from the object's layer, whatever its
                            // colour source.
                            rhinoObject.LinesColor = model.AllLayers.FindIndex(currentObject.Attributes.LayerIndex).Color;


                        }
                        // A record found by layer and name may not list this object yet, so the id
                        // is added here without creating a duplicate.
                        if (!rhinoObject.RhinoIds.Contains(currentObject.Id))
                        {
                            rhinoObject.RhinoIds.Add(currentObject.Id);
                        }

                        // Records supplied by the caller can carry null collections; each one is
                        // created on demand so the Add and AddRange calls below never run on null.
                        if (rhinoObject.RotationsX == null)
                        {
                            rhinoObject.RotationsX = new List<double>();
                        }
                        if (rhinoObject.RotationsY == null)
                        {
                            rhinoObject.RotationsY = new List<double>();
                        }
                        if (rhinoObject.RotationsZ == null)
                        {
                            rhinoObject.RotationsZ = new List<double>();
                        }
                        if (rhinoObject.GeomObjects == null)
                        {
                            rhinoObject.GeomObjects = new List<ShapeGeom>();
                        }
                        if (rhinoObject.Shapes == null)
                        {
                            rhinoObject.Shapes = new List<ElementId>();
                        }
                        // Topography eligibility is reset to Unknown for every record the loop
                        // touches.
                        rhinoObject.CanCreateTopography = CheckTopography.Unknown;
                        // When a layer selection is given and this object's layer is not in it,
                        // the record is stored disabled and hidden with no geometry, and the
                        // object is skipped. A newly built record is still added to RhinoObjects,
                        // so the layer tree can show it as a hidden row.
                        if (SelectedLayersId != null)
                            if (!SelectedLayersId.Contains(LayerId))
                            {

                                rhinoObject.Level = level;
                                rhinoObject.UnitSystem = unitSystem;
                                rhinoObject.IsSetVisible = false;
                                rhinoObject.isApplytransForm = true;
                                rhinoObject.IsEnabled = false;
                                rhinoObject.Visisbility = false;
                                if (_isAddNewRhinoObject)
                                    RhinoObjects.Add(rhinoObject);
                                _isAddNewRhinoObject = false;
                                continue;
                            }

                        List<GeometryObject> objGeomList = new List<GeometryObject>();
                        // A point becomes one Generic Model DirectShape holding a single Revit
                        // point at the location scaled by Factor. Setting IsPoint lets later
                        // points with the same layer and name find this record.
                        if (Geometry is Rhino.Geometry.Point)
                        {
                            Rhino.Geometry.Point p = (Rhino.Geometry.Point)Geometry;
                            Autodesk.Revit.DB.Point r_p = Autodesk.Revit.DB.Point.Create(ConvertPointToRevitXYZ(p.Location, this.Factor));

                            objGeomList = new List<GeometryObject>();
                            ShapeGeom geomObj = new ShapeGeom();
                            objGeomList.Add((GeometryObject)r_p);
                            DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                            ds.SetShape(objGeomList);

                            rhinoObject.Category = "Points";
                            rhinoObject.IsPoint = true;
                            geomObj.ShapeId = ds.Id;
                            geomObj.GeometryObjects = objGeomList;
                            directShapes.Add(ds.Id);

                            geomObj.ShapeId = ds.Id;
                            if (!rhinoObject.RhinoIds.Contains(currentObject.Id))
                            {
                                rhinoObject.RhinoIds.Add(currentObject.Id);
                            }
                            // The point's rotations go into the per-object buffers, and its shape
                            // id reaches the record through directShapes at the end of the
                            // iteration.
                            _doc.Regenerate();
                            RotationsTest.Add(rotationZ);
                            RotationsX.Add(rotationX);
                            RotationsY.Add(rotationY);
                            GeomObjects.Add(geomObj);
                            rhinoObject.Level = level;
                        }
                        else
                        {
                            rhinoObject.IsPoint = false;
                        }
                        // A curve is turned into Revit curves according to its shape. Example: a
                        // full circle stored as an ArcCurve is an arc, but it is closed and is
                        // neither a polyline nor a NURBS curve, so it takes the last branch and
                        // goes through ToNurbsCurve and ToEdgeCurveMany. A straight LineCurve
                        // takes the first branch, and an open, non-circular arc takes the second.
                        if (Geometry is Curve)
                        {
                            var curve = (Rhino.Geometry.Curve)Geometry;
                            rhinoObject.Category = "Curves";
                            Autodesk.Revit.DB.Curve lineObj = null;
                            List<Autodesk.Revit.DB.Curve> curvesList = null;
                            ShapeGeom geomObj = new ShapeGeom();
                            objGeomList = new List<GeometryObject>();
                            if (curve.IsLinear() && !(curve is PolylineCurve) && !(curve is PolyCurve) && !(curve is NurbsCurve))
                            {
                                LineCurve line = (LineCurve)curve;
                                Autodesk.Revit.DB.Line revitline = ConvertLineToRevitLine(line.Line, Factor);
                                lineObj = revitline;
                            }
                            else if (curve.IsArc() && !curve.IsClosed && !curve.IsCircle())
                            {
                                // The IsArc check guards this branch, which reads the arc through
                                // TryGetArc and converts it with the current Factor.
                                curve.TryGetArc(out Arc arc);
                                lineObj = ConvertArcToRevitArc(arc, Factor);
                            }
                            else if (curve is PolylineCurve)
                            {
                                var polyline = ((PolylineCurve)curve).ToPolyline();
                                curvesList = ConvertPolylineToRevitPolyline(polyline, Factor);
                            }
                            else if (curve is NurbsCurve && curve.IsClosed)
                            {
                                var nurbsCurv = (NurbsCurve)curve;
                                // A closed NURBS curve is split into edges by ToEdgeCurveClosed,
                                // and the pieces go straight into objGeomList.
                                var curvesEdges = ToEdgeCurveClosed(nurbsCurv, Factor);

                                objGeomList.AddRange(curvesEdges);
                            }
                            else
                            {

                                var curvesEdges = ToEdgeCurveMany(curve.ToNurbsCurve(), Factor);

                                objGeomList.AddRange(curvesEdges);
                            }

                            // The DirectShape is created first and receives its shape only after
                            // every converted piece has been gathered into objGeomList.
                            DirectShape ds =
                                DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));

                           
                            if (lineObj != null)
                            {
                                objGeomList.Add(lineObj);
                            }

                            if (curvesList != null)
                            {
                                objGeomList.AddRange(curvesList);
                            }

                            ds.SetShape(objGeomList);
                            _doc.Regenerate();
                            // Unlike the point case, the curve's shape id and rotations are
                            // written straight onto the record, with the Z angle in RotationsX,
                            // the X angle in RotationsY and the Y angle in RotationsZ. The id also
                            // goes into directShapes, and the Contains check during the later
                            // merge keeps it from being added twice.
                            geomObj.ShapeId = ds.Id;
                            geomObj.GeometryObjects = objGeomList;

                            directShapes.Add(ds.Id);
                            _doc.Regenerate();


                            GeomObjects.Add(geomObj);
                            rhinoObject.Level = level;
                            rhinoObject.Shapes.Add(ds.Id);
                            rhinoObject.RotationsX.Add(rotationZ);
                            rhinoObject.RotationsY.Add(rotationX);
                            rhinoObject.RotationsZ.Add(rotationY);
                        }
                        // Blocks with several members: each curve member is converted without its
                        // own DirectShape, and each brep, extrusion or mesh member is exported and
                        // converted by the ShapeImporter when that service is available. Members
                        // of other types are ignored. All collected geometry is then merged into
                        // one DirectShape.
                        if (Geometry is Rhino.Geometry.InstanceReferenceGeometry && GeomitryObjects.Count > 0)
                        {
                            foreach (var geomitryObject in GeomitryObjects)
                            {
                                if (geomitryObject is Curve)
                                {
                                    var curve = (Rhino.Geometry.Curve)geomitryObject;

                                    ShapeGeom geomObj = new ShapeGeom();

                                    Autodesk.Revit.DB.Line lineObj = null;
                                    List<Autodesk.Revit.DB.Curve> curvesList = null;
                                    objGeomList = new List<GeometryObject>();
                                    // The same rules as for loose curves apply, except that there
                                    // is no arc case, so arcs go through ToNurbsCurve and
                                    // ToEdgeCurveMany.
                                    if (curve.IsLinear() && !(curve is PolylineCurve) && !(curve is PolyCurve) &&
                                        !(curve is NurbsCurve))
                                    {
                                        LineCurve line = (LineCurve)curve;
                                        Autodesk.Revit.DB.Line revitline = ConvertLineToRevitLine(line.Line, Factor);
                                        lineObj = revitline;
                                    }
                                    else if (curve is PolylineCurve)
                                    {
                                        var polyline = ((PolylineCurve)curve).ToPolyline();
                                        curvesList = ConvertPolylineToRevitPolyline(polyline, Factor);
                                    }
                                    else
                                    {
                                        var curvesEdges = ToEdgeCurveMany(curve.ToNurbsCurve(), Factor);

                                        objGeomList.AddRange(curvesEdges);
                                    }

                                    if (lineObj != null)
                                    {
                                        objGeomList.Add(lineObj);
                                    }

                                    if (curvesList != null)
                                    {
                                        objGeomList.AddRange(curvesList);
                                    }

                                    // A failure while recording one member's geometry is caught
                                    // and dropped, so the remaining members still convert.
                                    try
                                    {

                                        geomObj.GeometryObjects = objGeomList;
                                        GeomObjects.Add(geomObj);
                                    }
                                    catch (Exception e)
                                    {
                                        var msg = e.Message;
                                    }
                                }
                                else if (geomitryObject is Extrusion || geomitryObject is Rhino.Geometry.Mesh || geomitryObject is Brep)
                                {

                                    // ExportGeometry yields the file path that
                                    // ShapeImporter.Convert reads. An empty result adds no
                                    // geometry for this member.
                                    var result1 = ExportGeometry(geomitryObject, rhinoUnitSystem);
                                    if (!string.IsNullOrEmpty(result1))
                                    {
                                        // The service is checked before each importer is created;
                                        // when it reports unavailable, the member is left out
                                        // without any message.
                                        var semaphore = Autodesk.Revit.DB.ShapeImporter.IsServiceAvailable();
                                        if (semaphore)
                                            using (var importer = new Autodesk.Revit.DB.ShapeImporter())
                                            {
                                                var geomObj = new ShapeGeom();

                                                // The converted geometry is stored in a ShapeGeom
                                                // without a ShapeId; the combined shape created
                                                // after the loop supplies the id.
                                                geomObj.GeometryObjects = importer.Convert(_doc, result1)
                                                    .ToList();
                                                GeomObjects.Add(geomObj);
                                            }
                                    }


                                }


                            }

                            // All collected member geometry is combined into one Generic Model
                            // DirectShape. Its reference level parameter, when present, is set to
                            // the target level.
                            try
                            {
                                DirectShape ds =
                                    DirectShape.CreateElement(_doc,
                                        new ElementId(BuiltInCategory.OST_GenericModel));
                                var objGeomList1 = new List<GeometryObject>();

                                foreach (var currentGeomObjectList in GeomObjects)
                                {
                                    objGeomList1.AddRange(currentGeomObjectList.GeometryObjects);
                                }

                                ds.SetShape(objGeomList1);
                                _doc.Regenerate();
                                var levelParam = ds.get_Parameter(BuiltInParameter.REFERENCE_LEVEL_PARAM);
                                if (levelParam != null)
                                {
                                    levelParam.Set(level.Id);
                                }

                                // The per-member entries are replaced by one entry holding the
                                // combined shape, together with one set of rotations, so the
                                // record receives a single ShapeGeom for this block instance.
                                var geomObj = new ShapeGeom();
                                geomObj.ShapeId = ds.Id;
                                geomObj.GeometryObjects = objGeomList1;
                                directShapes.Add(ds.Id);
                                _doc.Regenerate();

                                RotationsTest.Add(rotationZ);
                                RotationsX.Add(rotationX);
                                RotationsY.Add(rotationY);
                                GeomObjects.Clear();
                                GeomObjects.Add(geomObj);

                                rhinoObject.Level = level;
                            }
                            catch (Exception e)
                            {
                                // If creating the combined shape fails, the member entries stay in
                                // GeomObjects without a shape id and nothing is added to
                                // directShapes.
                                var msg = e.Message;
                            }
                        }
                        // Every other object goes through a chain of fallbacks: breps, extrusions,
                        // surfaces, meshes, SubD, point clouds, and instance references without
                        // collected members. The brep export is tried with the Revit solid builder
                        // and, if the builder returns null, with a temporary 3DM import. The mesh
                        // export is tried with the ShapeImporter. As a last resort the object's
                        // own 3DM file is imported and its solids are turned into meshes. Later
                        // steps run only while the earlier ones produced nothing.
                        if (!(Geometry is Rhino.Geometry.Point) && !(Geometry is Curve) && !(Geometry is Rhino.Geometry.InstanceReferenceGeometry && GeomitryObjects.Count > 0))
                        {
                            var collector = new FilteredElementCollector(_doc);

                            var viewsList = collector.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList();

                            // The first floor plan found is the view that receives 3DM imports,
                            // and its associated level is the base for the elevation correction.
                            var planView = viewsList.Where(x => x.ViewType == ViewType.FloorPlan).FirstOrDefault();


                            var baseLevel = planView.GenLevel;
                            objGeomList = new List<GeometryObject>();

                            // Two exports are written: pathBrep is read back as a 3DM file and
                            // searched for a brep, and pathMesh is what the ShapeImporter
                            // converts. An empty string means that export produced nothing.
                            var pathBrep = ExportGeometryToBrep(Geometry, rhinoUnitSystem);
                            var pathMesh = ExportGeometry(Geometry, rhinoUnitSystem);


                            Brep brep = null;
                            // The first visible brep in the exported file is taken if it is solid,
                            // or any brep is taken when there is no mesh export to fall back on.
                            if (!string.IsNullOrEmpty(pathBrep))
                            {
                                var rhino = Rhino.FileIO.File3dm.Read(pathBrep);
                                foreach (var currentRhinoObjectIterator in rhino.Objects.Where(x =>
                                             !x.Attributes.IsInstanceDefinitionObject && x.Attributes.Visible))
                                {
                                    if (currentRhinoObjectIterator.Geometry is Brep && (((Brep)currentRhinoObjectIterator.Geometry).IsSolid || string.IsNullOrEmpty(pathMesh)))
                                    {
                                        // A duplicate is kept so the brep can be scaled in place
                                        // below without changing the object inside the read file.
                                        brep = ((Brep)currentRhinoObjectIterator.Geometry).DuplicateBrep();
                                        break;
                                    }
                                }
                            }

                            if (brep != null)
                            {
                                // The solid builder is tried only for a closed brep or when no
                                // mesh export exists; an open brep with a mesh export goes
                                // straight to the ShapeImporter in the else branch.
                                if (brep.IsSolid || string.IsNullOrEmpty(pathMesh))
                                {
                                    try
                                    {
                                        brep.Scale(Factor);



                                        var revitSolid = ToSolidBrepBuilder(brep, Factor,
                                            ElementId.InvalidElementId, false);

                                        // When the solid builder returns null, the object is saved
                                        // to its own 3DM file and imported into the plan view. The
                                        // imported element's geometry is copied out, and the
                                        // element is unpinned and deleted, so only the copied
                                        // geometry remains. LevelCorrection is the target
                                        // elevation minus the plan level's elevation: 12 - 2 = 10
                                        // for a target at 12 and a plan level at 2, or the full 12
                                        // when the view has no level.
                                        if (revitSolid == null)
                                        {
                                            var tempGeomPath = SaveOneRhinoGeometry(Geometry, currentObject, rhinoUnitSystem);

                                            var importOptions = new ImportOptions3DM();
                                            var elevationCorrection = level.Elevation - (baseLevel?.Elevation ?? 0);
                                            rhinoObject.LevelCorrection = elevationCorrection;

                                            var element = _doc.GetElement(_doc.Import(tempGeomPath, importOptions, planView));
                                            _doc.Regenerate();

                                            if (element != null)
                                            {
                                                objGeomList = Utilities.GetGeometryObjects(element, true);

                                                element.Pinned = false;
                                                _doc.Delete(element.Id);
                                            }

                                            // If that import yields nothing, the mesh export is
                                            // converted by the ShapeImporter when the service is
                                            // available.
                                            if (objGeomList?.Any() != true && !string.IsNullOrEmpty(pathMesh))
                                            {
                                                var semaphore = Autodesk.Revit.DB.ShapeImporter.IsServiceAvailable();
                                                if (semaphore)
                                                    using (var importer = new Autodesk.Revit.DB.ShapeImporter())
                                                    {
                                                        objGeomList = importer.Convert(_doc, pathMesh)
                                                            .ToList();
                                                    }
                                            }
                                        }
                                        else
                                        {
                                            objGeomList.Add(revitSolid);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception from scaling, building or importing falls
                                        // back to the mesh export. Without a mesh export,
                                        // objGeomList keeps its current content, and the final
                                        // fallback below runs if it is empty.
                                        if (!string.IsNullOrEmpty(pathMesh))
                                        {
                                            var semaphore = Autodesk.Revit.DB.ShapeImporter.IsServiceAvailable();
                                            if (semaphore)
                                                using (var importer = new Autodesk.Revit.DB.ShapeImporter())
                                                {
                                                    objGeomList = importer.Convert(_doc, pathMesh)
                                                        .ToList();
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(pathMesh))
                                    {
                                        var semaphore = Autodesk.Revit.DB.ShapeImporter.IsServiceAvailable();
                                        if (semaphore)
                                            using (var importer = new Autodesk.Revit.DB.ShapeImporter())
                                            {
                                                objGeomList = importer.Convert(_doc, pathMesh)
                                                    .ToList();
                                            }
                                    }

                                }
                            }
                            else
                            {

                                // No suitable brep was found in the export, so only the mesh
                                // export is tried.
                                if (!string.IsNullOrEmpty(pathMesh))
                                {
                                    var semaphore = Autodesk.Revit.DB.ShapeImporter.IsServiceAvailable();
                                    if (semaphore)
                                        using (var importer = new Autodesk.Revit.DB.ShapeImporter())
                                        {
                                            objGeomList = importer.Convert(_doc, pathMesh)
                                                .ToList();
                                        }
                                }

                            }
                            // Last resort when every earlier step left objGeomList empty: the
                            // object's own 3DM file is imported and its geometry kept. Each solid
                            // with a positive surface area is converted by SolidToMesh, and the
                            // solid itself is kept when that returns null; all other geometry is
                            // kept as it is.
                            if (objGeomList?.Any() != true)
                            {
                                var tempGeomPath = SaveOneRhinoGeometry(Geometry, currentObject, rhinoUnitSystem);

                                var importOptions = new ImportOptions3DM();
                                var elevationCorrection = level.Elevation - (baseLevel?.Elevation ?? 0);
                                rhinoObject.LevelCorrection = elevationCorrection;

                                var element = _doc.GetElement(_doc.Import(tempGeomPath, importOptions, planView));
                                if (element != null)
                                {
                                    var importedObjects = Utilities.GetGeometryObjects(element, true);

                                    element.Pinned = false;
                                    _doc.Delete(element.Id);


                                    foreach (var item in importedObjects)
                                    {
                                        if (item is Autodesk.Revit.DB.Solid solid && solid.SurfaceArea > 0)
                                        {
                                            var mesh = Utilities.SolidToMesh(solid);
                                            if (mesh != null)
                                            {
                                                objGeomList.Add(mesh);
                                            }
                                            else
                                            {
                                                objGeomList.Add(item);
                                            }
                                        }
                                        else
                                        {
                                            objGeomList.Add(item);
                                        }

                                    }
                                }
                            }

                            // On success the per-object buffers are reset and refilled with a
                            // single DirectShape and one set of rotations, so an object in this
                            // branch maps to exactly one shape.
                            if (objGeomList != null && objGeomList.Count > 0)
                            {
                                directShapes.Clear();
                                RotationsTest.Clear();
                                RotationsX.Clear();
                                RotationsY.Clear();
                                GeomObjects.Clear();
                                DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
                                ds.SetShape(objGeomList);
                                var geomObj = new ShapeGeom();
                                geomObj.ShapeId = ds.Id;
                                geomObj.GeometryObjects = objGeomList;
                                directShapes.Add(ds.Id);
                                _doc.Regenerate();
                                RotationsTest.Add(rotationZ);
                                RotationsX.Add(rotationX);
                                RotationsY.Add(rotationY);
                                GeomObjects.Add(geomObj);
                            }
                            if (directShapes == null && directShapes.Count == 0)
                            {
                                continue;
                            }


                        }



                        // This object's results are merged into its record; shape ids already
                        // present, such as a curve id added earlier, are skipped.
                        foreach (var id in directShapes)
                        {
                            if (!rhinoObject.Shapes.Contains(id))
                            {
                                rhinoObject.Shapes.Add(id);
                            }
                        }


                        // Buffered rotations are appended in the same crossed placement used by
                        // the curve branch: Z angles into RotationsX, X angles into RotationsY and
                        // Y angles into RotationsZ.
                        rhinoObject.RotationsX.AddRange(RotationsTest);
                        rhinoObject.RotationsY.AddRange(RotationsX);
                        rhinoObject.RotationsZ.AddRange(RotationsY);

                        rhinoObject.GeomObjects.AddRange(GeomObjects);
                        rhinoObject.Level = level;
                        rhinoObject.UnitSystem = unitSystem;
                        rhinoObject.IsSetVisible = false;
                        rhinoObject.isApplytransForm = true;
                        // A new record joins RhinoObjects only when it produced at least one
                        // geometry entry, so an object that converted to nothing leaves no record.
                        // Records that already existed are in the list already.
                        if (_isAddNewRhinoObject && rhinoObject.GeomObjects != null && rhinoObject.GeomObjects.Count > 0)
                        {
                            RhinoObjects.Add(rhinoObject);
                            _isAddNewRhinoObject = false;
                        }

                    }
                    catch (Exception e)
                    {
                        var msg = e.Message;
                        // A failing object is skipped after the progress bar advances, so the
                        // displayed count still reaches the total.
                        progressBar.progressBar.Value++;
                        progressBar.Text = "Reading Objects (" + progressBar.progressBar.Value + " of " + count;
                        continue;
                    }

                    progressBar.progressBar.Value++;
                    progressBar.Text = "Reading Objects (" + progressBar.progressBar.Value + " of " + count;

                }

                // Group numbers follow list position starting at 1 and are assigned only to
                // records with at least one shape, but the counter advances for every record.
                // Example: shape counts 2, 0, 1 give GroupNumber 1, unchanged, 3.
                int g = 1;
                foreach (var item in RhinoObjects)
                {
                    foreach (var item1 in item.Shapes)
                    {
                        item.GroupNumber = g;
                    }

                    g++;
                }

            // Shared-coordinate placement runs only when requested, and always before levels are
            // applied to all records.
            if (IsShared)
            {
                Utilities.SetSharedCoords(RhinoObjects);
            }

            Utilities.SetLevel(RhinoObjects);
            
            // Shape ids are de-duplicated, and each existing element is tagged with the Rhino id
            // at the same position in RhinoIds, pairing the i-th shape with the i-th id. Ids of
            // deleted elements are skipped but still use up a position.
            foreach (var rhinoObject1 in RhinoObjects)
            {
                int index = 0;
                rhinoObject1.Shapes = rhinoObject1.Shapes.Distinct().ToList();
                foreach (var id in rhinoObject1.Shapes)
                {
                    var element = _doc.GetElement(id);
                    if (element != null)
                    {
                        Utilities.StoreRhinoIdToElement(_doc, element.Id, rhinoObject1.RhinoIds[index]);
                    }

                    index++;
                }
            }


            // The file's layer hierarchy is mirrored into LayerElement nodes: root layers first,
            // then sublayers down to six levels below a root, each level built the same way.
            // Layers nested deeper are never visited, so their objects get no node.
            var rootLayers = model.AllLayers.Where(x => x.ParentLayerId == Guid.Empty).ToList();


            // Category applied to every node as the default on a first import.
            var GenericModelCategory = _doc.Settings.Categories[BuiltInCategory.OST_GenericModel];

            foreach (var root in rootLayers)
            {
                // A layer node carries an empty placeholder RhinoObject and its own
                // ObservableCollection copy of CategoriesList. The copy holds the same
                // CategoryInstance items, so only the collection's membership is separate for each
                // node.
                var rootLayer = new LayerElement(root.Name);
                rootLayer.CategoriesForGrid = new ObservableCollection<CategoryInstance>(CategoriesList);
                rootLayer.LayerId = root.Id;
                rootLayer.RhinoObject = new RhinoObject();
                rootLayer.RhinoObject.Name = string.Empty;
                rootLayer.RhinoObject.Category = string.Empty;
                // On a first import, when rhinoObjects is null, each node defaults to Generic
                // Model; when a list is supplied, no default category is applied here.
                if (rhinoObjects == null)
                {
                    rootLayer.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                    rootLayer.RhinoObject.RevitCategory = GenericModelCategory.Name;
                }

                // Every record on this layer becomes a child node that wraps the record itself. A
                // disabled record's wrapper is marked hidden, and SetShowLayerForParent is called
                // on it.
                var rhinoObjectsList = RhinoObjects.Where(x => x.LayerId == root.Id).ToList();
                // Root nodes are added to the result before their children are filled; pruning
                // happens only after the whole tree is built.
                rhinoModelData.Add(rootLayer);

                if (rhinoObjectsList != null && rhinoObjectsList.Count > 0)
                {
                    foreach (var obj in rhinoObjectsList)
                    {
                        var objectWrapper = new LayerElement("");
                        objectWrapper.CategoriesForGrid =
                            new ObservableCollection<CategoryInstance>(
                                CategoriesList);
                        objectWrapper.Parent = rootLayer;
                        objectWrapper.RhinoObject = obj;
                        objectWrapper.LayerId = obj.LayerId;
                        if (rhinoObjects == null)
                        {
                            objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                        }


                        rootLayer.AddChild(objectWrapper);

                        if (!obj.IsEnabled)
                        {
                            objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                            objectWrapper.SetShowLayerForParent();
                        }
                    }
                }


                // Direct sublayers of the root repeat the same pattern: a layer node under its
                // parent, then wrappers for its records, then its own sublayers.
                var allChildsLayers = model.AllLayers.Where(x => x.ParentLayerId == root.Id).ToList();

                foreach (var child in allChildsLayers)
                {
                    var childInLayer = new LayerElement(child.Name);
                    childInLayer.Parent = rootLayer;
                    childInLayer.RhinoObject = new RhinoObject();

                    childInLayer.CategoriesForGrid =
                        new ObservableCollection<CategoryInstance>(
                            CategoriesList);
                    childInLayer.LayerId = child.Id;
                    childInLayer.RhinoObject.Name = string.Empty;
                    childInLayer.RhinoObject.Category = string.Empty;
                    if (rhinoObjects == null)
                    {
                        childInLayer.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                        childInLayer.RhinoObject.RevitCategory = GenericModelCategory.Name;
                    }

                    rootLayer.AddChild(childInLayer);

                    var rhinoObjectsList1 = RhinoObjects.Where(x => x.LayerId == child.Id).ToList();

                    if (rhinoObjectsList1 != null && rhinoObjectsList1.Count > 0)
                    {
                        foreach (var obj in rhinoObjectsList1)
                        {
                            var objectWrapper = new LayerElement("");
                            objectWrapper.CategoriesForGrid =
                                new ObservableCollection<CategoryInstance>(
                                    CategoriesList);
                            objectWrapper.Parent = childInLayer;
                            objectWrapper.RhinoObject = obj;
                            objectWrapper.LayerId = obj.LayerId;
                            if (rhinoObjects == null)
                            {
                                objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                            }

                            childInLayer.AddChild(objectWrapper);

                            if (!obj.IsEnabled)
                            {
                                objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                objectWrapper.SetShowLayerForParent();
                            }
                        }
                    }

                    // Third level of the hierarchy, built exactly like the level above it.
                    var allGrandsLayers = model.AllLayers.Where(x => x.ParentLayerId == child.Id).ToList();

                    foreach (var child1 in allGrandsLayers)
                    {
                        var childInLayer1 = new LayerElement(child1.Name);
                        childInLayer1.Parent = childInLayer;
                        childInLayer1.RhinoObject = new RhinoObject();

                        childInLayer1.CategoriesForGrid =
                            new ObservableCollection<CategoryInstance>(
                                CategoriesList);
                        childInLayer1.LayerId = child1.Id;
                        childInLayer1.RhinoObject.Name = string.Empty;
                        childInLayer1.RhinoObject.Category = string.Empty;
                        if (rhinoObjects == null)
                        {
                            childInLayer1.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                            childInLayer1.RhinoObject.RevitCategory = GenericModelCategory.Name;
                        }

                        childInLayer.AddChild(childInLayer1);

                        var rhinoObjectsList2 = RhinoObjects.Where(x => x.LayerId == child1.Id).ToList();

                        if (rhinoObjectsList2 != null && rhinoObjectsList2.Count > 0)
                        {
                            foreach (var obj in rhinoObjectsList2)
                            {
                                var objectWrapper = new LayerElement("");
                                objectWrapper.CategoriesForGrid =
                                    new ObservableCollection<CategoryInstance>(
                                        CategoriesList);
                                objectWrapper.Parent = childInLayer1;
                                objectWrapper.RhinoObject = obj;
                                objectWrapper.LayerId = obj.LayerId;
                                if (rhinoObjects == null)
                                {
                                    objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                }

                                childInLayer1.AddChild(objectWrapper);

                                if (!obj.IsEnabled)
                                {
                                    objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                    objectWrapper.SetShowLayerForParent();
                                }
                            }
                        }


                        // Fourth level of the hierarchy; each node's parent is the node created
                        // one loop further out.
                        var allGrandsLayer1 = model.AllLayers.Where(x => x.ParentLayerId == child1.Id).ToList();
                        foreach (var child2 in allGrandsLayer1)
                        {
                            var childInLayer2 = new LayerElement(child2.Name);
                            childInLayer2.Parent = childInLayer1;
                            childInLayer2.RhinoObject = new RhinoObject();

                            childInLayer2.CategoriesForGrid =
                                new ObservableCollection<CategoryInstance>(
                                    CategoriesList);
                            childInLayer2.LayerId = child2.Id;
                            childInLayer2.RhinoObject.Name = string.Empty;
                            childInLayer2.RhinoObject.Category = string.Empty;
                            if (rhinoObjects == null)
                            {
                                childInLayer2.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                childInLayer2.RhinoObject.RevitCategory = GenericModelCategory.Name;
                            }

                            childInLayer1.AddChild(childInLayer2);


                            var rhinoObjectsList3 = RhinoObjects.Where(x => x.LayerId == child2.Id).ToList();

                            if (rhinoObjectsList3 != null && rhinoObjectsList3.Count > 0)
                            {
                                foreach (var obj in rhinoObjectsList3)
                                {
                                    var objectWrapper = new LayerElement("");
                                    objectWrapper.CategoriesForGrid =
                                        new ObservableCollection<CategoryInstance>(
                                            CategoriesList);
                                    objectWrapper.Parent = childInLayer2;
                                    objectWrapper.RhinoObject = obj;
                                    objectWrapper.LayerId = obj.LayerId;
                                    if (rhinoObjects == null)
                                    {
                                        objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                    }

                                    childInLayer2.AddChild(objectWrapper);

                                    if (!obj.IsEnabled)
                                    {
                                        objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                        objectWrapper.SetShowLayerForParent();
                                    }
                                }
                            }


                            // Fifth level, again with a placeholder record and wrappers for the
                            // records on that layer.
                            var allGrandsLayer12 = model.AllLayers.Where(x => x.ParentLayerId == child2.Id).ToList();

                            foreach (var child3 in allGrandsLayer12)
                            {
                                var childInLayer3 = new LayerElement(child3.Name);
                                childInLayer3.Parent = childInLayer2;
                                childInLayer3.RhinoObject = new RhinoObject();

                                childInLayer3.CategoriesForGrid =
                                    new ObservableCollection<CategoryInstance>(
                                        CategoriesList);
                                childInLayer3.LayerId = child3.Id;
                                childInLayer3.RhinoObject.Name = string.Empty;
                                childInLayer3.RhinoObject.Category = string.Empty;
                                if (rhinoObjects == null)
                                {
                                    childInLayer3.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                    childInLayer3.RhinoObject.RevitCategory = GenericModelCategory.Name;
                                }

                                childInLayer2.AddChild(childInLayer3);


                                var rhinoObjectsList4 = RhinoObjects.Where(x => x.LayerId == child3.Id).ToList();

                                if (rhinoObjectsList4 != null && rhinoObjectsList4.Count > 0)
                                {
                                    foreach (var obj in rhinoObjectsList4)
                                    {
                                        var objectWrapper = new LayerElement("");
                                        objectWrapper.CategoriesForGrid =
                                            new ObservableCollection<CategoryInstance>(
                                                CategoriesList);
                                        objectWrapper.Parent = childInLayer3;
                                        objectWrapper.RhinoObject = obj;
                                        objectWrapper.LayerId = obj.LayerId;
                                        if (rhinoObjects == null)
                                        {
                                            objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                        }

                                        childInLayer3.AddChild(objectWrapper);

                                        if (!obj.IsEnabled)
                                        {
                                            objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                            objectWrapper.SetShowLayerForParent();
                                        }
                                    }
                                }


                                // Sixth level of the hierarchy, built the same way.
                                var allGrandsLayer13 = model.AllLayers.Where(x => x.ParentLayerId == child3.Id).ToList();
                                foreach (var child4 in allGrandsLayer13)
                                {
                                    var childInLayer4 = new LayerElement(child4.Name);
                                    childInLayer4.CategoriesForGrid =
                                        new ObservableCollection<CategoryInstance>(
                                            CategoriesList);
                                    childInLayer4.Parent = childInLayer3;
                                    childInLayer4.LayerId = child4.Id;
                                    childInLayer4.RhinoObject = new RhinoObject();
                                    childInLayer4.RhinoObject.Name = string.Empty;
                                    childInLayer4.RhinoObject.Category = string.Empty;
                                    if (rhinoObjects == null)
                                    {
                                        childInLayer4.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                        childInLayer4.RhinoObject.RevitCategory = GenericModelCategory.Name;
                                    }

                                    childInLayer3.AddChild(childInLayer4);


                                    var rhinoObjectsList5 = RhinoObjects.Where(x => x.LayerId == child4.Id).ToList();

                                    if (rhinoObjectsList5 != null && rhinoObjectsList5.Count > 0)
                                    {
                                        foreach (var obj in rhinoObjectsList5)
                                        {
                                            var objectWrapper = new LayerElement("");
                                            objectWrapper.CategoriesForGrid =
                                                new ObservableCollection<CategoryInstance>(
                                                    CategoriesList);
                                            objectWrapper.Parent = childInLayer4;
                                            objectWrapper.RhinoObject = obj;
                                            objectWrapper.LayerId = obj.LayerId;
                                            if (rhinoObjects == null)
                                            {
                                                objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                            }

                                            childInLayer4.AddChild(objectWrapper);
                                            if (!obj.IsEnabled)
                                            {
                                                objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                                objectWrapper.SetShowLayerForParent();
                                            }
                                        }
                                    }


                                    var allGrandsLayer14 = model.AllLayers.Where(x => x.ParentLayerId == child4.Id)
                                        .ToList();
                                    // The innermost level visited; sublayers of these layers are
                                    // never read.
                                    foreach (var child5 in allGrandsLayer14)
                                    {
                                        var childInLayer5 = new LayerElement(child5.Name);
                                        childInLayer5.CategoriesForGrid =
                                            new ObservableCollection<CategoryInstance>(
                                                CategoriesList);
                                        childInLayer5.Parent = childInLayer4;
                                        childInLayer5.LayerId = child5.Id;
                                        childInLayer5.RhinoObject = new RhinoObject();

                                        childInLayer5.RhinoObject.Name = string.Empty;
                                        childInLayer5.RhinoObject.Category = string.Empty;
                                        if (rhinoObjects == null)
                                        {
                                            childInLayer5.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                            childInLayer5.RhinoObject.RevitCategory = GenericModelCategory.Name;
                                        }

                                        childInLayer4.AddChild(childInLayer5);


                                        var rhinoObjectsList6 = RhinoObjects.Where(x => x.LayerId == child5.Id).ToList();

                                        if (rhinoObjectsList6 != null && rhinoObjectsList6.Count > 0)
                                        {
                                            foreach (var obj in rhinoObjectsList6)
                                            {
                                                var objectWrapper = new LayerElement("");
                                                objectWrapper.CategoriesForGrid =
                                                    new ObservableCollection<CategoryInstance>(
                                                        CategoriesList);
                                                objectWrapper.Parent = childInLayer5;
                                                objectWrapper.RhinoObject = obj;
                                                objectWrapper.LayerId = obj.LayerId;
                                                if (rhinoObjects == null)
                                                {
                                                    objectWrapper.SetCategoryByBuiltIn(BuiltInCategory.OST_GenericModel);
                                                }

                                                childInLayer5.AddChild(objectWrapper);
                                                if (!obj.IsEnabled)
                                                {
                                                    objectWrapper.ShowLayerRow = ShowLayerRow.Hide;
                                                    objectWrapper.SetShowLayerForParent();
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

                // Committing keeps every DirectShape created above and the stored Rhino ids; the
                // temporary imports were already deleted inside the same transaction.
                subTransaction.Commit();
                progressBar.Close();
                // Root nodes with Level 0 and no children are removed first, then nodes whose
                // subtree has no geometry according to HasObjectsWithCeometry, and the remaining
                // nodes are sorted by title.
                rhinoModelData.RemoveAll(x => x.Level == 0 && (x.Items == null || x.Items.Count == 0));

                rhinoModelData.RemoveAll(x => !x.HasObjectsWithCeometry());
                rhinoModelData = rhinoModelData.OrderBy(x => x.Title).ToList();

                foreach (var item in rhinoModelData)
                {
                    var s = item.HasObjectsWithCeometry();
                    item.Items.ToList().RemoveAll(x => !x.HasObjectsWithCeometry());
                    foreach (var child in item.Items)
                    {
                        child.Items.ToList().RemoveAll(x => !x.HasObjectsWithCeometry());
                        if (child.Items.Count == 0)
                        {
                            child.Items.ToList().RemoveAll(x => !x.HasObjectsWithCeometry());

                        }


                    }

                    // SortChilAsc orders the children of each remaining root node.
                    item.SortChilAsc();

                }
            }


            // The returned list holds only root layer nodes; records and sublayers are reached
            // through their Items.
            return rhinoModelData;


        }
    }
}
