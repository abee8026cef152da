/*
 * Rebuilds Revit geometry for a stored Rhino object by reading its source .3dm file and sending
 * each matching object through a chain of fallbacks. RestoreOnlyRhinoGeometry sets the shared
 * _model and Factor. For each object it then writes temporary .3dm copies with
 * ExportGeometryToBrep and ExportGeometry. A closed Brep is scaled and rebuilt face by face in
 * ToSolidBrepBuilder, which uses the ToHost overloads and ToHostPoints to turn Rhino NURBS faces
 * into BRepBuilder surfaces. When that yields nothing, Revit's own 3DM import is tried, then
 * ShapeImporter on the mesh file. The export helpers read tolerances from _model, so it must be
 * set before they run.
 */
using Autodesk.Revit.DB;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public partial class RhinoToRevitConverter
    {
        /// <summary>
        /// Returns the same rhinoObject with GeomObjects filled and isApplytransForm set. It
        /// returns the object unchanged if the file is missing, and null when none of its RhinoIds
        /// occur in the file. Each matching object is handled on its own: a failure in one is
        /// caught and the loop moves on, so the result may hold geometry for only some ids. The
        /// Import and Delete calls modify _doc, so under the Revit API the caller needs an open
        /// transaction.
        /// </summary>
        public RhinoObject RestoreOnlyRhinoGeometry(string rhinoFilePath, Level level, RhinoObject rhinoObject,
        bool IsShared)
        {
            // A missing file is reported in a dialog, and the input object is returned as is
            // without isApplytransForm being set.
            if (!File.Exists(rhinoFilePath))
            {
                Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("DRALERA");
                taskDialog.MainInstruction = "Rhino file " + rhinoFilePath + " does not exist.";
                taskDialog.MainContent = "Please try again when the file is available.";
                taskDialog.Show();
                return rhinoObject;
            }

            // From here on, the finally block disposes the model on every exit path, including the
            // early null return.
            var model = File3dm.Read(rhinoFilePath);
            try
            {
                List<Autodesk.Revit.DB.GeometryObject> geometryObjects = new List<Autodesk.Revit.DB.GeometryObject>();

                var unitSystemrhino = model.Settings.ModelUnitSystem;
                // _model is shared state that ExportGeometry and ExportGeometryToBrep read for
                // tolerances, so it has to be assigned before those calls below.
                _model = model;
                _model = model;
                // Factor converts the object's stored unit to Revit's internal feet: Millimeters
                // gives 1000 mm × 0.0032808399 = 3.2808399 ft, and Miles gives 1 × 5280 ft.
                // unitSystemrhino is written into the temporary files so they keep the same unit.
                // Any unrecognised string is treated as feet with a factor of 1.
                switch (rhinoObject.UnitSystem)
                {
                    case "Meters":
                        Factor = METER_TO_FEET;
                        unitSystemrhino = Rhino.UnitSystem.Meters;
                        break;
                    case Const._millimeter:
                        Factor = 0.0032808399;
                        PointFactor = 0.0032808399;
                        unitSystemrhino = Rhino.UnitSystem.Millimeters;
                        break;
                    case Const._kilometer:
                        Factor = METER_TO_FEET * 1000;
                        unitSystemrhino = Rhino.UnitSystem.Kilometers;
                        break;
                    case Const._centimeter:
                        Factor = 0.032808399;
                        unitSystemrhino = Rhino.UnitSystem.Centimeters;
                        break;
                    case "Decimeters":
                        Factor = 0.32808399;
                        unitSystemrhino = Rhino.UnitSystem.Decimeters;
                        break;
                    case "Feet":
                        unitSystemrhino = Rhino.UnitSystem.Feet;
                        Factor = 1;
                        break;
                    case "Inches":
                        unitSystemrhino = Rhino.UnitSystem.Inches;
                        Factor = 0.0833333333;
                        break;
                    case "Miles":
                        unitSystemrhino = Rhino.UnitSystem.Miles;
                        Factor = 5280;
                        break;
                    default:
                        Factor = 1;
                        unitSystemrhino = Rhino.UnitSystem.Feet;
                        break;
                }
                // If none of the stored ids exist in the file any more, the method returns null,
                // which differs from the unchanged object returned for a missing file.
                if (model.Objects.Where(x => rhinoObject.RhinoIds.Contains(x.Id)).Count() == 0)
                {
                    rhinoObject = null;
                    return rhinoObject;
                }

                // Only visible objects that are not block definition members and whose id is in
                // RhinoIds are converted.
                foreach (var rObject in model.Objects.Where(x => x.Attributes.IsInstanceDefinitionObject == false &&
                      x.Attributes.Visible && rhinoObject.RhinoIds.Contains(x.Id)))
                {
                    try
                    {

                        // geometryObjects accumulates across all objects, so countBefore is what
                        // lets the later checks see whether any step added geometry for this
                        // particular object.
                        int countBefore = geometryObjects.Count;
                        if (!rObject.Attributes.Visible)
                        {
                            continue;
                        }

                        // Objects on a hidden layer are skipped, and so are objects whose layer
                        // lookup returns null, because null does not compare equal to true.
                        if (model.AllLayers.FindIndex(rObject.Attributes.LayerIndex)?.IsVisible != true)
                            continue;

                        // The first floor plan view is the view passed to Revit's import, and its
                        // level feeds LevelCorrection. With no floor plan in the document, plan is
                        // null, the GenLevel access throws, and the per-object catch skips this
                        // object.
                        var viewCollector = new Autodesk.Revit.DB.FilteredElementCollector(_doc);
                        var views = viewCollector.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList();

                        var plan = views.Where(x => x.ViewType == Autodesk.Revit.DB.ViewType.FloorPlan).FirstOrDefault();
                        var rlevel = plan.GenLevel;

                        var geometryRhino = rObject.Geometry;
                        // Both exports write temporary .3dm files and return an empty string when
                        // the geometry has no Brep or mesh form. path, the mesh file, is what the
                        // ShapeImporter fallbacks read.
                        string geometryInBrep = ExportGeometryToBrep(geometryRhino, unitSystemrhino);
                        string path = ExportGeometry(geometryRhino, unitSystemrhino);
                        Brep brepSolid = null;
                        if (!string.IsNullOrEmpty(geometryInBrep))
                        {
                            File3dm model2 = File3dm.Read(geometryInBrep);
                            var listBreps = model2.Objects.Where(x => x.Attributes.IsInstanceDefinitionObject == false && x.Attributes.Visible);
                            foreach (var geoObj in listBreps)
                            {
                                Brep br = geoObj.Geometry as Brep;
                                if (br != null)
                                {
                                    // A solid Brep is preferred. An open one is accepted only when
                                    // there is no mesh file, because the ShapeImporter fallbacks
                                    // need path. The duplicate is the copy that gets scaled below.
                                    if (br.IsSolid || string.IsNullOrEmpty(path))
                                    {
                                        brepSolid = br.DuplicateBrep();
                                        break;
                                    }
                                }
                            }
                        }
                        if (brepSolid != null)
                        {
                            if (brepSolid.IsSolid || string.IsNullOrEmpty(path))
                            {
                                try
                                {
                                    List<Solid> solids = new List<Solid>();
                                    // Scales the Brep in place from its file unit to feet before
                                    // conversion, so ToSolidBrepBuilder takes coordinates as they
                                    // are; a 500 mm edge becomes 500 × 0.0032808399 ≈ 1.64 ft.
                                    brepSolid.Scale(Factor);
                                    var geometryObject = ToSolidBrepBuilder(brepSolid, Factor, ElementId.InvalidElementId, false);
                                    // When BRepBuilder produces nothing, Revit's 3DM importer is
                                    // tried on a file holding only this object. The imported
                                    // element is just a carrier: its geometry is copied out, then
                                    // the element is unpinned and deleted so no import instance
                                    // stays in the document.
                                    if (geometryObject == null)
                                    {
                                        var path1 = SaveOneRhinoGeometry(geometryRhino, rObject, unitSystemrhino);
                                        var importOptions = new Autodesk.Revit.DB.ImportOptions3DM();
                                        var shapeElement = _doc.GetElement(_doc.Import(path1, importOptions, plan));
                                        if (shapeElement != null)
                                        {
                                            geometryObjects.AddRange(Utilities.GetGeometryObjects(shapeElement, true));
                                            shapeElement.Pinned = false;
                                            _doc.Delete(shapeElement.Id);
                                        }
                                        // ShapeImporter on the mesh file is the next fallback. It
                                        // runs only when the Revit import added nothing and the
                                        // service is available, and the using block disposes the
                                        // importer after the conversion.
                                        if (geometryObjects.Count == countBefore)
                                        {
                                            if (!string.IsNullOrEmpty(path))
                                            {
                                                if (ShapeImporter.IsServiceAvailable())
                                                {
                                                    using (ShapeImporter shapeImporter = new ShapeImporter())
                                                    {
                                                        geometryObjects.AddRange(shapeImporter.Convert(_doc, path));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        geometryObjects.Add(geometryObject);
                                    }

                                }
                                catch (Exception)
                                {

                                    // An exception from scaling or building the solid drops to
                                    // ShapeImporter on the mesh file rather than ending this
                                    // object's conversion.
                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        if (ShapeImporter.IsServiceAvailable())
                                        {
                                            using (ShapeImporter shapeImporter = new ShapeImporter())
                                            {
                                                geometryObjects.AddRange(shapeImporter.Convert(_doc, path));
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {

                                if (!string.IsNullOrEmpty(path))
                                {
                                    if (ShapeImporter.IsServiceAvailable())
                                    {
                                        using (ShapeImporter shapeImporter = new ShapeImporter())
                                        {
                                            geometryObjects.AddRange(shapeImporter.Convert(_doc, path));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no usable Brep, the mesh file is the only source tried before
                            // the final import below.
                            if (!string.IsNullOrEmpty(path))
                            {
                                if (ShapeImporter.IsServiceAvailable())
                                {
                                    using (ShapeImporter shapeImporter = new ShapeImporter())
                                    {
                                        geometryObjects.AddRange(shapeImporter.Convert(_doc, path));
                                    }
                                }
                            }
                        }
                        // Last resort for an object that has still added nothing: import a
                        // one-object file into the floor plan. LevelCorrection is the offset
                        // between the requested level and the plan's level; with 12 ft and 2 ft it
                        // is 10 ft, and without a plan level it is level.Elevation. It is set only
                        // on this path, and each object that reaches this path overwrites it.
                        if (geometryObjects.Count == countBefore)
                        {
                            var path1 = SaveOneRhinoGeometry(geometryRhino, rObject, unitSystemrhino);
                            var importOptions = new Autodesk.Revit.DB.ImportOptions3DM();
                            rhinoObject.LevelCorrection = level.Elevation - (rlevel?.Elevation ?? 0);
                            var shapeElement = _doc.GetElement(_doc.Import(path1, importOptions, plan));

                            if (shapeElement != null)
                            {
                                var geometryObjectsR = Utilities.GetGeometryObjects(shapeElement, true);
                                shapeElement.Pinned = false;
                                _doc.Delete(shapeElement.Id);
                                foreach (var geometryObject1 in geometryObjectsR)
                                {
                                    // Imported solids with positive surface area become meshes
                                    // when SolidToMesh returns one; if it returns null, the solid
                                    // is kept. Empty solids and all other geometry are added
                                    // unchanged.
                                    if (geometryObject1 is Solid solid && solid.SurfaceArea > 0)
                                    {
                                        var soliDtomesh = Utilities.SolidToMesh(solid);
                                        if (soliDtomesh != null)
                                        {
                                            geometryObjects.Add(soliDtomesh);
                                        }
                                        else
                                        {
                                            geometryObjects.Add(geometryObject1);
                                        }
                                    }
                                    else
                                    {
                                        geometryObjects.Add(geometryObject1);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are caught per object, so one bad object does not stop the rest
                        // of the loop.
                        var message = ex.Message;
                    }
                }

                // Each collected geometry object gets its own ShapeGeom with an invalid ShapeId.
                // GeomObjects is replaced only when something was collected, so a run that
                // collects nothing leaves the existing value in place.
                if (geometryObjects.Count > 0)
                {
                    rhinoObject.GeomObjects = new List<global::RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ShapeGeom>();
                    foreach (var geometryObject1 in geometryObjects)
                    {
                        global::RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ShapeGeom shapeGeom = new global::RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ShapeGeom();
                        shapeGeom.ShapeId = ElementId.InvalidElementId;
                        shapeGeom.GeometryObjects = new List<Autodesk.Revit.DB.GeometryObject>();
                        shapeGeom.GeometryObjects.Add(geometryObject1);
                        rhinoObject.GeomObjects.Add(shapeGeom);
                    }
                }
            }
            finally
            {
                if (model != null)
                    model.Dispose();
            }

            // Set whenever at least one id matched and the loop ran, even if no geometry was
            // collected for any object.
            rhinoObject.isApplytransForm = true;
            return rhinoObject;
        }
        /// <summary>
        /// Writes the mesh from GetGeometryMesh to a new temporary .3dm file in Rhino 7 format and
        /// returns its path, or an empty string when no mesh is produced. The unit comes from the
        /// argument, while the tolerances are copied from _model, which must already be assigned.
        /// Each call creates a new randomly named file in the temp folder.
        /// </summary>
        internal string ExportGeometry(GeometryBase geometry, Rhino.UnitSystem unit)
        {
            Rhino.Geometry.Mesh mesh = GetGeometryMesh(geometry);
            string empty = string.Empty;

            if (mesh != null)
            {
                empty = Path.GetTempPath() + Path.GetRandomFileName() + ".3dm";
                File3dm file3dm = new File3dm();
                file3dm.Settings.ModelUnitSystem = unit;
                file3dm.Settings.ModelAbsoluteTolerance = _model.Settings.ModelAbsoluteTolerance;
                file3dm.Settings.ModelAngleToleranceRadians = _model.Settings.ModelAngleToleranceRadians;
                File3dmWriteOptions options = new File3dmWriteOptions();
                options.EnableRenderMeshes(ObjectType.SubD, true);
                options.EnableAnalysisMeshes(ObjectType.SubD, true);
                options.SaveAnalysisMeshes = true;
                options.SaveRenderMeshes = true;
                options.SaveUserData = true;
                file3dm.Objects.AddMesh(mesh);
                file3dm.Write(empty, 7);
            }
            return empty;
        }
        /// <summary>
        /// Works like ExportGeometry but stores the Brep from GetGeometryBrep. This gives
        /// RestoreOnlyRhinoGeometry an exact surface model to read back and test with IsSolid. An
        /// empty string means the geometry had no Brep form.
        /// </summary>
        internal string ExportGeometryToBrep(GeometryBase geometry, Rhino.UnitSystem unit)
        {
            Brep mesh = GetGeometryBrep(geometry);
            string empty = string.Empty;

            if (mesh != null)
            {
                empty = Path.GetTempPath() + Path.GetRandomFileName() + ".3dm";
                File3dm file3dm = new File3dm();
                file3dm.Settings.ModelUnitSystem = unit;
                file3dm.Settings.ModelAbsoluteTolerance = _model.Settings.ModelAbsoluteTolerance;
                file3dm.Settings.ModelAngleToleranceRadians = _model.Settings.ModelAngleToleranceRadians;
                File3dmWriteOptions options = new File3dmWriteOptions();
                options.EnableRenderMeshes(ObjectType.Brep, true);
                options.EnableRenderMeshes(ObjectType.BrepLoop, true);
                options.EnableRenderMeshes(ObjectType.BrepVertex, true);
                options.EnableRenderMeshes(ObjectType.MeshVertex, true);
                options.EnableRenderMeshes(ObjectType.MeshFace, true);
                options.EnableRenderMeshes(ObjectType.MeshEdge, true);
                options.EnableRenderMeshes(ObjectType.Mesh, true);
                options.EnableRenderMeshes(ObjectType.SubD, true);
                options.EnableAnalysisMeshes(ObjectType.SubD, true);
                options.SaveUserData = true;
                file3dm.Objects.AddBrep(mesh);
                file3dm.Write(empty, 7);
            }
            return empty;
        }

        /// <summary>
        /// Exports the Brep as a mesh file, lets ShapeImporter build Revit geometry from it, and
        /// returns the first Solid in the result. Returns null when there is no mesh, the service
        /// is unavailable, no Solid comes back, or any exception occurs, since the bare catch
        /// absorbs everything.
        /// </summary>
        internal Autodesk.Revit.DB.Solid ToSAT(Brep brep, Rhino.UnitSystem factor)
        {
            try
            {
                string path = ExportGeometry(brep, factor);
                if (!string.IsNullOrEmpty(path))
                {
                    if (ShapeImporter.IsServiceAvailable())
                    {
                        using (ShapeImporter shapeImporter = new ShapeImporter())
                        {
                            var gg = shapeImporter.Convert(_doc, path);
                            Solid solid = gg.OfType<Solid>().FirstOrDefault();
                            if (solid != null)
                            {
                                return solid;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Rebuilds a Rhino Brep as a Revit Solid with BRepBuilder: each face becomes a NURBS
        /// surface, each loop a chain of coedges, and each Rhino edge is added once and shared by
        /// the faces that use it. Returns null for a null Brep, for an edge that cannot be
        /// converted, or when Finish yields no result. Face control points are used raw and edges
        /// are converted with 1.0, so the Brep must already be in feet.
        /// </summary>
        internal Autodesk.Revit.DB.Solid ToSolidBrepBuilder(Brep brep, double factor, ElementId materialId, bool isOpenShell)
        {
            Autodesk.Revit.DB.Solid result;
            try
            {
                if (brep == null)
                {
                    result = null;
                }
                else
                {
                    var g = GeometryTolerance.Internal;
                    // The result is an open shell unless a closed one is asked for. Then an
                    // outward orientation builds a Solid, an inward one a Void, and any other
                    // orientation keeps the open shell.
                    BRepType bRepType = BRepType.OpenShell;
                    if (!isOpenShell)
                    {
                        BrepSolidOrientation solidOrientation = brep.SolidOrientation;
                        switch (solidOrientation)
                        {
                            case BrepSolidOrientation.Outward:
                                bRepType = BRepType.Solid;
                                break;
                            case BrepSolidOrientation.Inward:
                                bRepType = BRepType.Void;
                                break;
                        }
                    }
                    var surfaceGeometry = default(Autodesk.Revit.DB.BRepBuilderSurfaceGeometry);
                    using (BRepBuilder bRepBuilder = new BRepBuilder(bRepType))
                    {
                        // Indexed by Rhino EdgeIndex. A slot stays null until the first trim on
                        // that edge adds its edge geometry, and a later trim on the neighbouring
                        // face reuses the same ids; this is how BRepBuilder learns that the two
                        // faces are joined.
                        List<BRepBuilderGeometryId>[] array = new List<BRepBuilderGeometryId>[brep.Edges.Count];
                        foreach (BrepFace face in brep.Faces)
                        {
                             surfaceGeometry = null;
                            try
                            {
                                // A face whose surface Revit rejects here is skipped, and the
                                // build continues without it.
                                surfaceGeometry = this.ToHost(face);
                            }
                            catch (Autodesk.Revit.Exceptions.ArgumentException ex)
                            {
                                string text = ex.Message.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0];
                                continue;
                            }
                            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex2)
                            {
                                string text2 = ex2.Message.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0];
                                continue;
                            }
                            bool flag = false;
                            BRepBuilderGeometryId brepBuilderGeometryId = bRepBuilder.AddFace(surfaceGeometry, face.OrientationIsReversed);
                            bRepBuilder.SetFaceMaterialId(brepBuilderGeometryId, materialId);
                            // When the face is reversed, each loop's trims are walked backwards so
                            // the loop keeps its direction relative to the flipped surface.
                            foreach (BrepLoop brepLoop in face.Loops)
                            {
                                BRepBuilderGeometryId brepBuilderGeometryId2 = bRepBuilder.AddLoop(brepBuilderGeometryId);
                                IEnumerable<BrepTrim> enumerable = brepLoop.Trims;
                                if (face.OrientationIsReversed)
                                {
                                    enumerable = enumerable.Reverse<BrepTrim>();
                                }
                                foreach (BrepTrim brepTrim in enumerable)
                                {
                                    // Only Boundary and Mated trims become coedges. Seam, singular
                                    // and other trim types are passed over.
                                    if (brepTrim.TrimType == BrepTrimType.Boundary || brepTrim.TrimType == BrepTrimType.Mated)
                                    {
                                        BrepEdge edge = brepTrim.Edge;
                                        if (edge != null)
                                        {
                                            List<BRepBuilderGeometryId> list = array[edge.EdgeIndex];
                                            if (list == null)
                                            {
                                                list = (array[edge.EdgeIndex] = new List<BRepBuilderGeometryId>());
                                                try
                                                {
                                                    // One Rhino edge may yield several Revit edge
                                                    // pieces, all kept in order in the list. A failure
                                                    // here abandons the whole Brep and returns null.
                                                    list.AddRange(from e in ToBRepBuilderEdgeGeometry(edge, 1.0)
                                                                  select bRepBuilder.AddEdge(e));
                                                }
                                                catch (Exception ex3)
                                                {
                                                    var msg = ex3.Message;
                                                    result = null;
                                                    return result;
                                                }
                                            }
                                            // The coedge runs against its edge when exactly one of
                                            // face reversal and trim reversal holds. Such coedges
                                            // add the pieces from last to first so the chain stays
                                            // continuous: pieces [a, b] are added as b, then a.
                                            bool flag2 = (face.OrientationIsReversed ? (!brepTrim.IsReversed()) : brepTrim.IsReversed());

                                            {
                                                if (flag2)
                                                {
                                                    for (int i = list.Count - 1; i >= 0; i--)
                                                    {
                                                        bRepBuilder.AddCoEdge(brepBuilderGeometryId2, list[i], true);
                                                    }
                                                }
                                                else
                                                {
                                                    for (int j = 0; j < list.Count; j++)
                                                    {
                                                        bRepBuilder.AddCoEdge(brepBuilderGeometryId2, list[j], false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Each loop must be finished before its face, and each face before
                                // the final Finish.
                                bRepBuilder.FinishLoop(brepBuilderGeometryId2);
                            }
                            try
                            {
                                // A face that BRepBuilder rejects when it is finished is dropped,
                                // and the build goes on with the remaining faces.
                                bRepBuilder.FinishFace(brepBuilderGeometryId);
                            }
                            catch (Autodesk.Revit.Exceptions.ArgumentException ex5)
                            {
                                if (!flag)
                                {
                                    flag = true;
                                    string text5 = ex5.Message.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[0];
                                }
                            }
                        }
                        try
                        {
                            // Finish checks the whole topology. If it throws or no result is
                            // available, control falls through to return null.
                            bRepBuilder.Finish();
                            if (bRepBuilder.IsResultAvailable())
                            {
                                result = bRepBuilder.GetResult();
                                return result;
                            }
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException ex7)
                        {
                            var message = ex7.Message;
                        }
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex8)
            {
                var message = ex8.Message;
            }
            result = null;
        return result;
        }
        /// <summary>
        /// Splits the Brep into single-face Breps and builds each one as an open shell, so every
        /// face becomes a separate Revit Solid. Faces that fail are left out, so the list can be
        /// shorter than the face count or empty. A null Brep returns null rather than an empty
        /// list.
        /// </summary>
        internal List<Autodesk.Revit.DB.Solid> ToOpenShellsBrepBuilder(Brep brep, double factor, ElementId materialId)
        {
            List<Autodesk.Revit.DB.Solid> result = new List<Autodesk.Revit.DB.Solid>();
            
            try
            {
                if (brep == null)
                {
                    return null;
                }
                else
                {
                    var tol = GeometryTolerance.Internal;
                    var l = brep.Edges.Count;
                    foreach (var f in brep.Faces)
                    {
                        var fbr = f.ToBrep();
                        fbr.Compact();
                        var op = ToSolidBrepBuilder(fbr, 1, ElementId.InvalidElementId, true);
                        if(op != null)
                            result.Add(op);
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex)
            {
            }
            return result;
        }
        /// <summary>
        /// Converts one Rhino face to a Revit NURBS surface through its NURBS form, copying
        /// degrees, padded knots and control points. The UV box spans the first to the last padded
        /// knot and is passed only when the underlying surface is already a NurbsSurface. Rational
        /// surfaces also pass each control point's weight, read from the same point list that
        /// ToHostPoints enumerates.
        /// </summary>
        public BRepBuilderSurfaceGeometry ToHost(Rhino.Geometry.BrepFace face)
        {
            var isBounded = face.UnderlyingSurface() is NurbsSurface ? true : false;
            using (var nurbsSrf = face.ToNurbsSurface())
            {
                int udeg = nurbsSrf.Degree(0);
                int vdeg = nurbsSrf.Degree(1);

                var uknots = ToHost(nurbsSrf.KnotsU);
                var vknots = ToHost(nurbsSrf.KnotsV);
                var pointArray = ToHostPoints(nurbsSrf.Points);
                var bounds = new BoundingBoxUV(uknots[0], vknots[0],
                              uknots[uknots.Length - 1], vknots[vknots.Length - 1]);
                if (nurbsSrf.IsRational)
                {
                    var weights = nurbsSrf.Points.Select(p => p.Weight).ToList();
                    return BRepBuilderSurfaceGeometry.CreateNURBSSurface(udeg, vdeg,
                        uknots, vknots, pointArray, weights, false, isBounded ? bounds : null);
                }
                else
                {
                    return BRepBuilderSurfaceGeometry.CreateNURBSSurface(udeg, vdeg,
                        uknots, vknots, pointArray, false, isBounded ? bounds : null);
                }
            }
        }
        /// <summary>
        /// Pads a Rhino knot list with one extra copy of its first and last value, so the array is
        /// two longer than the input; a degree-1 span with knots [0, 1] becomes [0, 0, 1, 1]. The
        /// loop fills slots 1 to count, leaving slots 0 and count+1 for the copies.
        /// </summary>
        public double[] ToHost(Rhino.Geometry.Collections.NurbsSurfaceKnotList list)
        {
            int count = list.Count;
            double[] knots = new double[count + 2];

            int i = 0;
            int j = 0;
            while (i < count)
            {
                knots[++j] = list[i++];
            }

            // Revit requires that the first and last knot appear twice
            knots[0] = knots[1];
            knots[count + 1] = knots[count];

            return knots;
        }

        /// <summary>
        /// Copies the control point locations into CountU × CountV XYZ values, in the order the
        /// point list enumerates them. Weights are passed separately by ToHost, and the coordinates
        /// are not scaled.
        /// </summary>
        public XYZ[] ToHostPoints(Rhino.Geometry.Collections.NurbsSurfacePointList list)
        {
            int count = list.CountU * list.CountV;
            var points = new XYZ[count];

            int i = 0;
            foreach (var p in list)
            {
                var pp = p.Location;
                points[i++] = new XYZ(pp.X, pp.Y, pp.Z);
            }

            return points;
        }
    }
}
