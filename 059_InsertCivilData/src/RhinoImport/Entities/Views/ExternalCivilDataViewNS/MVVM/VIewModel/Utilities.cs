/*
 * Converts geometry between the Revit document and objects imported from Rhino. It also records
 * the imported layer tree inside the project so it can be rebuilt later. Geometry helpers flatten
 * element geometry, turn solids into meshes and back, and build topography surfaces from meshes or
 * flat solids. Coordinate helpers move shapes into the project's shared coordinates, either by
 * moving and rotating the element or by copying transformed geometry into a new DirectShape.
 * SerializeToJSON turns live Revit references into plain numbers, and DerializeFromJSON rebuilds
 * them against the same document. Both travel through an Extensible Storage DataStorage, and a
 * second schema tags single elements with a Rhino guid string. Most methods read the static doc
 * field, which must be set first, and those that change the model need a transaction the caller
 * has opened.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// Holds no instance state; all shared state lives in the static fields below, so every caller
    /// in the add-in sees the same document and schema names.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The document most methods work on. Methods that take their own Document parameter
        /// (StoreObjectsToDataStorage, StoreRhinoIdToElement, GetObjectsFromDataStorage,
        /// CheckAndRestore, AppLyMaterilaToSolid, CreateTopographyFromElement) shadow it, and
        /// GetAllLineGraphicsStyles and GetAllLinePatternStyles read the active UI document
        /// instead.
        /// </summary>
        public static Document doc;

        /// <summary>
        /// Number of decimal places used by IsFlatSolid and GetTopAsMesh when comparing normals and
        /// heights. With 3, a face normal Z of 0.99996 rounds to 1.0 and counts as facing straight
        /// up, while 0.9994 rounds to 0.999 and does not.
        /// </summary>
        private const int _roundValue = 3;

        public static List<BuiltInCategory> CategoriesForFamily;

        /// <summary>
        /// Used as the family type name and family name created by GetRhinoReferencePoint, as the
        /// temporary .rfa file name, and as the exact, case-sensitive type name
        /// GetGroupReferencePoint searches for. Because it is a writable static, changing it at
        /// runtime stops the lookup from matching families that were created under the old name.
        /// </summary>
        public static string RHINO_POINT_NAME = "RhinoPoint";

        /// <summary>
        /// GUID of the schema that stores the whole layer tree as one JSON string. Readers find the
        /// schema by name through GetSchemaByName, not by this GUID.
        /// </summary>
        static readonly Guid _objStorageGuid = new Guid("C1CB2A18-65B3-11EE-8C99-0242AC120002");
        /// <summary>
        /// Compared case-insensitively by GetSchemaByName when GetObjectsFromDataStorage looks for
        /// stored layers.
        /// </summary>
        public static readonly string _objStorageName = "RhinoToRevitExchange";

        /// <summary>
        /// GUID of the schema that tags individual elements with a Rhino object id.
        /// </summary>
        static readonly Guid _rhinoIdStorageGuid = new Guid("5A3E9344-65BB-11EE-8C99-0242AC120002");
        /// <summary>
        /// Looked up by GetElementWithSchema and GetElementByRhinoId to find tagged elements.
        /// </summary>
        public static readonly string _rhinoIdStorageName = "RhinoIdStorage";

        /// <summary>
        /// Vendor id given to both schemas. Because write access is set to Vendor, only add-ins
        /// registered under this vendor id can write entities of these schemas.
        /// </summary>
        static readonly string _vendorId = "ADSK";

        /// <summary>
        /// Flattens an element's geometry by one level into a single list. Objects inside each
        /// GeometryInstance are taken from its instance geometry, and all other top-level objects
        /// are taken as they are. Solids with positive volume can be cloned so the list stays
        /// usable after the element changes. Solids with zero volume, curves, meshes and any other
        /// object type are kept uncloned rather than dropped. A null element returns null, and an
        /// element with no geometry returns an empty list.
        /// </summary>
        public static List<GeometryObject> GetGeometryObjects(Element element, bool cloneSolids = false)
        {
            if (element == null)
            {
                return null;
            }
            var abc = new List<GeometryObject>();
            // ComputeReferences makes the returned objects carry references, and
            // IncludeNonVisibleObjects also returns geometry that would not be drawn, so the list
            // can be longer than what the user sees.
            var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            var geomElem = element.get_Geometry(options);
            foreach (var geomObj in geomElem)
            {
                if (geomObj is GeometryInstance geomInstance)
                {
                    // GetInstanceGeometry returns the nested objects already placed in model
                    // coordinates, whereas the ElementId overload of GetGeometryObjects uses
                    // symbol geometry in the family's own coordinates.
                    GeometryElement instanceGeometryElement = geomInstance.GetInstanceGeometry();
                    foreach (var go in instanceGeometryElement)
                    {
                        GeometryObject geomInstObj;
                        if (go != null)
                        {
                            geomInstObj = go;
                        }
                        else
                        {
                            continue;
                        }

                        if (geomInstObj != null)
                        {
                            // Only a solid with Volume above zero takes this branch. Zero-volume
                            // solids, such as face or edge containers, fall through to the else
                            // branch and are kept as they are.
                            if (geomInstObj is Solid solid && solid.Volume > 0)
                            {
                                if (cloneSolids)
                                {
                                    // Cloning gives an independent copy that stays valid if the
                                    // element is later moved, regenerated or deleted.
                                    abc.Add(SolidUtils.Clone(solid));
                                }
                                else
                                {
                                    abc.Add(solid);
                                }
                            }
                            else
                            {
                                abc.Add(geomInstObj);
                            }
                        }
                    }
                }
                else
                {
                    // Top-level objects follow the same rules as instance contents:
                    // positive-volume solids may be cloned, and everything else is added
                    // unchanged.
                    GeometryObject geomSolid;
                    if (geomObj != null)
                    {
                        geomSolid = geomObj;
                    }
                    else
                    {
                        continue;
                    }
                    if (geomSolid != null)
                    {
                        if (geomSolid is Solid solid && solid.Volume > 0)
                        {
                            if (cloneSolids)
                            {
                                abc.Add(SolidUtils.Clone(solid));
                            }
                            else
                            {
                                abc.Add(solid);
                            }
                        }
                        else
                        {
                            abc.Add(geomSolid);
                        }
                    }
                }
            }
            return abc;
        }

        /// <summary>
        /// Turns a solid into a single Mesh. It triangulates every face, adds each triangle as a
        /// tessellated face, and lets TessellatedShapeBuilder assemble them with Mesh as the
        /// fallback. The topography creators use this as their first attempt when they meet a
        /// solid. The result is returned only when the builder yields exactly one object; if that
        /// object is a Solid rather than a Mesh, the `as` cast makes the result null.
        /// </summary>
        public static Mesh SolidToMesh(Solid solid)
        {
            var options = new Options();
            options.ComputeReferences = true;

            var shapeBuilder = new TessellatedShapeBuilder();

            // With target AnyGeometry and fallback Mesh, the builder returns a mesh whenever the
            // triangles do not close into a valid solid, so open shells are not rejected.
            shapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            shapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            List<TessellatedFace> faces = new List<TessellatedFace>();
            faces.Clear();

            foreach (Face face in solid.Faces)
            {
                // Faces whose triangulation comes back null contribute no triangles. The loop
                // continues with the remaining faces.
                Mesh mesh = face.Triangulate();

                if (mesh != null)
                {
                    for (int i = 0; i < mesh.NumTriangles; i++)
                    {
                        MeshTriangle meshTriangle = mesh.get_Triangle(i);
                        // Every triangle is copied as a separate three-vertex face, so vertices
                        // shared between triangles are repeated. Passing InvalidElementId gives
                        // the faces no material.
                        List<XYZ> vertices = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();

                        TessellatedFace tf = new TessellatedFace(vertices, ElementId.InvalidElementId);

                        faces.Add(tf);
                    }
                }
            }
            // The argument false declares that the face set need not be closed, which is what lets
            // open surfaces such as terrain pass through.
            shapeBuilder.OpenConnectedFaceSet(false);
            foreach (TessellatedFace f in faces)
            {
                shapeBuilder.AddFace(f);
            }
            shapeBuilder.CloseConnectedFaceSet();
            shapeBuilder.Build();
            var result = shapeBuilder.GetBuildResult();
            var objs = result.GetGeometricalObjects();
            // Zero objects or several objects both end in null, and callers treat null as a failed
            // conversion.
            if (objs.Count == 1)
            {
                return objs[0] as Mesh;
            }
            return null;
        }

        /// <summary>
        /// Produces indented JSON for the layer tree and strips live Revit data from the tree while
        /// doing so, which changes the caller's objects. UI-only properties are cleared on each
        /// layer, from the top level down through six nested levels. Each RhinoObject then has its
        /// ElementIds, XYZ points and Level, Material and GraphicsStyle references copied into
        /// numeric fields, and the originals are set to null. After the call the tree no longer
        /// holds Shapes, Level, Material or geometry, so it has to be rebuilt, for example by
        /// DerializeFromJSON, before it can be used in the model again.
        /// </summary>
        public static string SerializeToJSON(List<LayerElement> layers)
        {
            // The objects are gathered before anything is cleared, and the same list is used by
            // both loops below.
            List<InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject> rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layers);

            foreach (LayerElement item in layers)
            {
                // CategoriesForGrid and SelectedCategoryInstance are set to null so these UI
                // values are left out of the JSON.
                item.CategoriesForGrid = null;
                item.SelectedCategoryInstance = null;

                foreach (LayerElement subitem in item.Items)
                {
                    subitem.CategoriesForGrid = null;
                    subitem.SelectedCategoryInstance = null;

                    foreach (LayerElement subsubitem in subitem.Items)
                    {
                        subsubitem.CategoriesForGrid = null;
                        subsubitem.SelectedCategoryInstance = null;
                        foreach (LayerElement subsubsubitem in subsubitem.Items)
                        {
                            subsubsubitem.CategoriesForGrid = null;
                            subsubsubitem.SelectedCategoryInstance = null;
                            foreach (LayerElement subsubsubsubitem in subsubsubitem.Items)
                            {
                                subsubsubsubitem.CategoriesForGrid = null;
                                subsubsubsubitem.SelectedCategoryInstance = null;
                                foreach (LayerElement subsubsubsubsubitem in subsubsubsubitem.Items)
                                {
                                    subsubsubsubsubitem.CategoriesForGrid = null;
                                    subsubsubsubsubitem.SelectedCategoryInstance = null;
                                    foreach (LayerElement subsubsubsubsubsubitem in subsubsubsubsubitem.Items)
                                    {
                                        subsubsubsubsubsubitem.CategoriesForGrid = null;
                                        subsubsubsubsubsubitem.SelectedCategoryInstance = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject item in rhinoObjects)
            {
                // Geometry, curves, the document reference and parameters are dropped, not
                // converted. DerializeFromJSON does not restore them, so after loading they have
                // to be rebuilt, for example by CheckAndRestore or CheckAndRestoreGeometry.
                item.GeomObjects = null;
                item.Curves = null;
                item.Doc = null;
                item.RevitParameters = null;
            }

            foreach (InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject in rhinoObjects)
            {
                // ShapesInt is rebuilt from scratch on each call, so serializing the same object
                // twice does not append its ids twice.
                if (rhinoObject.ShapesInt == null)
                {
                    rhinoObject.ShapesInt = new List<long>();
                }
                else
                {
                    rhinoObject.ShapesInt.Clear();
                }

                foreach (ElementId shapeId in rhinoObject.Shapes)
                {
                    // Value is the ElementId's numeric value. DerializeFromJSON turns it back into
                    // an ElementId with new ElementId(id).
                    rhinoObject.ShapesInt.Add(shapeId.Value);
                }

                if (rhinoObject.CentralPoint != null)
                {
                    // The X, Y and Z fields are written only when the point exists. If
                    // CentralPoint is null the fields keep whatever they held, which is 0 for a
                    // fresh object, and DerializeFromJSON will then rebuild the point as (0,0,0).
                    rhinoObject.CentralPointX = rhinoObject.CentralPoint.X;
                    rhinoObject.CentralPointY = rhinoObject.CentralPoint.Y;
                    rhinoObject.CentralPointZ = rhinoObject.CentralPoint.Z;
                }

                if (rhinoObject.OriginPoint != null)
                {
                    rhinoObject.OriginPointX = rhinoObject.OriginPoint.X;
                    rhinoObject.OriginPointY = rhinoObject.OriginPoint.Y;
                    rhinoObject.OriginPointZ = rhinoObject.OriginPoint.Z;
                }

                // The points are split into three parallel lists, where entry i of each list
                // together forms point i. For example, points (1,3,5) and (2,4,6) give X=[1,2],
                // Y=[3,4] and Z=[5,6]. A null or empty Locations leaves the three lists unchanged.
                if (rhinoObject.Locations != null && rhinoObject.Locations.Count > 0)
                {
                    rhinoObject.LocationsX = new List<double>();
                    rhinoObject.LocationsY = new List<double>();
                    rhinoObject.LocationsZ = new List<double>();
                    foreach (XYZ location in rhinoObject.Locations)
                    {
                        rhinoObject.LocationsX.Add(location.X);
                        rhinoObject.LocationsY.Add(location.Y);
                        rhinoObject.LocationsZ.Add(location.Z);
                    }
                }

                // Shapes is cleared only after ShapesInt has been filled from it above. Clearing
                // it earlier would serialize an empty id list.
                rhinoObject.Shapes = null;
                if (rhinoObject.Level != null)
                {
                    // Only the id survives serialization. The Level object is set to null so the
                    // serializer never walks into Revit API objects.
                    rhinoObject.LevelId = rhinoObject.Level.Id.Value;
                    rhinoObject.Level = null;
                }
                if (rhinoObject.Material != null)
                {
                    rhinoObject.MaterialId = rhinoObject.Material.Id.Value;
                    rhinoObject.Material = null;
                }

                if (rhinoObject.GraphicsStyle != null)
                {
                    rhinoObject.GraphicsStyleId = rhinoObject.GraphicsStyle.Id.Value;
                    rhinoObject.GraphicsStyle = null;
                }

                // The four id-only properties follow the same pattern: the numeric copy is made,
                // then the ElementId is set to null. A null id leaves its numeric field as it was,
                // and DerializeFromJSON reads 0 or -1 there as no element.
                if (rhinoObject.TopoSolidTypeId != null)
                {
                    rhinoObject.TopoSolidTypeIdInt = rhinoObject.TopoSolidTypeId.Value;
                    rhinoObject.TopoSolidTypeId = null;
                }
                if (rhinoObject.NewFamilyId != null)
                {
                    rhinoObject.NewFamilyIdInt = rhinoObject.NewFamilyId.Value;
                    rhinoObject.NewFamilyId = null;
                }
                if (rhinoObject.FamilyInstanceHostId != null)
                {
                    rhinoObject.FamilyInstanceHostIdInt = rhinoObject.FamilyInstanceHostId.Value;
                    rhinoObject.FamilyInstanceHostId = null;
                }
                if (rhinoObject.RhinoReferenceId != null)
                {
                    rhinoObject.RhinoReferenceIdInt = rhinoObject.RhinoReferenceId.Value;
                    rhinoObject.RhinoReferenceId = null;
                }
            }

            // PreserveReferencesHandling.Objects writes an object that is reached twice only once,
            // with a $id, and uses a $ref at each later place. DerializeFromJSON has to use the
            // same setting to turn those references back into shared objects.
            var json = JsonConvert.SerializeObject(
                layers, Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Objects
                });

            return json;
        }

        /// <summary>
        /// Finds every other placed group that has the same GroupType as the given group. The given
        /// group is excluded by id, so a group type with a single instance yields an empty list. A
        /// null group returns null.
        /// </summary>
        public static List<Group> GetSimilarGroups(Group group)
        {
            if (group == null)
            {
                return null;
            }

            var consistGroups = new List<Group>();

            ElementId? grouptype = group.GetTypeId();

            FilteredElementCollector col = new FilteredElementCollector(doc);

            // OfClass narrows the collector in place. The returned collector is discarded because
            // the next line queries col itself.
            _ = col.OfClass(typeof(Group));

            // ElementId defines == by value, so two ids with the same number compare equal even
            // when they are different objects.
            var list = col.Where(f => f.GetTypeId() == grouptype).Cast<Group>().ToList();

            _ = list.RemoveAll(x => x.Id == group.Id);

            consistGroups.AddRange(list);

            return consistGroups;
        }

        /// <summary>
        /// Returns the first member of the group that is a FamilyInstance whose type name exactly
        /// matches RHINO_POINT_NAME, which is the marker type GetRhinoReferencePoint creates.
        /// Returns null for a null group or when no member matches. Member order decides which one
        /// is returned if several match.
        /// </summary>
        public static FamilyInstance GetGroupReferencePoint(Group group)
        {
            if (group == null)
            {
                return null;
            }
            var memberIds = group.GetMemberIds();

            foreach (var memberId in memberIds)
            {
                var elem = doc.GetElement(memberId);
                if (elem is FamilyInstance familyInstance)
                {
                    if (familyInstance.Symbol.Name == RHINO_POINT_NAME)
                    {
                        return familyInstance;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Moves every shape of every object into shared coordinates with MoveToSharedCoorinte. It
        /// replaces each object's GeomObjects with one ShapeGeom per shape, in the order of Shapes,
        /// and then sets IsSharedCoordinate. The elements are moved on every call, so calling it
        /// twice on the same objects applies the transform twice. An open transaction is needed
        /// because elements are moved and rotated.
        /// </summary>
        public static void SetSharedCoords(List<InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject> objects)
        {
            ShapeGeom shapeGeom;
            foreach (var obj in objects)
            {
                int shapeCounter = 0;
                obj.GeomObjects = new List<ShapeGeom>();
                foreach (var shapeId in obj.Shapes)
                {
                    // MoveToSharedCoorinte changes the element in place and returns its geometry
                    // after the move, so the ShapeGeom records the shape's new position.
                    var element = doc.GetElement(shapeId);
                    var geomobjs = MoveToSharedCoorinte(element);
                    shapeGeom = new ShapeGeom();
                    shapeGeom.GeometryObjects = geomobjs;
                    shapeGeom.ShapeId = shapeId;
                    obj.GeomObjects.Add(shapeGeom);
                    shapeCounter++;

                }
                obj.IsSharedCoordinate = true;
            }
        }

        /// <summary>
        /// Scans every group in the document and returns the first one that contains at least one
        /// shape of any of the given objects. Returns null when no group contains any of them. The
        /// search costs about groups × objects × shapes × members, because Contains is a linear
        /// search of a list.
        /// </summary>
        public static Group GetElementGroups(List<InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject> rhinoobjecgts)
        {
            var col = new FilteredElementCollector(doc);

            var groups = col.OfClass(typeof(Group)).Cast<Group>().ToList();

            foreach (Group group in groups)
            {
                var groupMembersId = group.GetMemberIds().ToList();
                foreach (var RhinoObject in rhinoobjecgts)
                {
                    var count = RhinoObject.Shapes.Where(x => groupMembersId.Contains(x)).Count();
                    if (count > 0)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses SerializeToJSON. The text must be a JSON array at the top level, because it is
        /// parsed once as a JArray and once into a list of LayerElement. Only entries whose Level
        /// is 0 are kept as roots, and SetParent is called on each root. For every RhinoObject, the
        /// points and ElementIds are rebuilt from the numeric fields, and Level, Material and
        /// GraphicsStyle are fetched from doc. An exception on one object is caught, leaving that
        /// object only partly restored, and the loop goes on with the next object.
        /// </summary>
        public static List<LayerElement> DerializeFromJSON(string json)
        {
            List<LayerElement> layers;
            int rhinoObjIndex = 0;
            // JArray.Parse throws when the top-level token is not an array. That exception is not
            // caught here, so it reaches the caller.
            JArray jsonArray = JArray.Parse(json);

            // Uses the same reference handling as SerializeToJSON, so each $ref resolves to the
            // object that was written earlier under the same $id.
            layers = JsonConvert.DeserializeObject<List<LayerElement>>(
                json,
                new JsonSerializerSettings
                {
                    PreserveReferencesHandling = PreserveReferencesHandling.Objects
                });
            // Only entries whose Level is 0 stay in the returned list.
            layers = layers.Where(x => x.Level == 0).ToList();

            // SetParent is called on every root before objects are gathered from the tree.
            layers.ForEach(x => x.SetParent());
            var rhinoObjects = LayerTreeHelper.GetRhinoObjectsFromTree(layers);

            foreach (InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject in rhinoObjects)
            {
                try
                {
                    int i = 0;
                    JToken jsonPropertyName = rhinoObjIndex < jsonArray.Count ? jsonArray[rhinoObjIndex]["Name"] : null;
                    List<XYZ> xYZs = new List<XYZ>();

                    // Rebuilds the points from the three parallel lists. For example, X=[1,2],
                    // Y=[3,4] and Z=[5,6] give (1,3,5) and (2,4,6). If LocationsY or LocationsZ is
                    // shorter than LocationsX, the indexer throws, the catch below takes over, and
                    // the remaining fields of this object are not restored.
                    if (rhinoObject.LocationsX != null)
                    {
                        foreach (var item in rhinoObject.LocationsX)
                        {
                            var x = item;
                            var y = rhinoObject.LocationsY[i];
                            var z = rhinoObject.LocationsZ[i];
                            xYZs.Add(new XYZ(x, y, z));
                            i++;

                        }
                        rhinoObject.Locations = xYZs;
                    }

                    // Both points are always rebuilt, even when they were never set before
                    // serialization. In that case they come back as (0,0,0), not null.
                    rhinoObject.CentralPoint = new XYZ(rhinoObject.CentralPointX, rhinoObject.CentralPointY, rhinoObject.CentralPointZ);
                    rhinoObject.OriginPoint = new XYZ(rhinoObject.OriginPointX, rhinoObject.OriginPointY, rhinoObject.OriginPointZ);

                    // Shapes is reused when it exists and cleared first, so ids are never appended
                    // to stale entries.
                    if (rhinoObject.Shapes == null)
                    {
                        rhinoObject.Shapes = new List<ElementId>();
                    }
                    else
                    {
                        rhinoObject.Shapes.Clear();
                    }

                    // If ShapesInt is null, this loop throws, and the object keeps an empty Shapes
                    // list while Level, Material and the other ids stay unrestored.
                    foreach (long id in rhinoObject.ShapesInt)
                    {
                        rhinoObject.Shapes.Add(new ElementId(id));
                    }

                    // 0 and -1 both mean no element here: 0 is the default for a numeric field
                    // that was never written, and -1 is the value of InvalidElementId. An id that
                    // no longer exists gives null, but one that now points to an element of
                    // another class makes the cast throw, which the catch below handles.
                    if (rhinoObject.LevelId != -1 && rhinoObject.LevelId != 0)
                    {
                        rhinoObject.Level = (Level)doc.GetElement(new ElementId(rhinoObject.LevelId));
                    }

                    if (rhinoObject.MaterialId != -1 && rhinoObject.MaterialId != 0)
                    {
                        rhinoObject.Material = (Material)doc.GetElement(new ElementId(rhinoObject.MaterialId));
                    }

                    if (rhinoObject.GraphicsStyleId != -1 && rhinoObject.GraphicsStyleId != 0)
                    {
                        rhinoObject.GraphicsStyle = (GraphicsStyle)doc.GetElement(new ElementId(rhinoObject.GraphicsStyleId));
                    }

                    if (rhinoObject.TopoSolidTypeIdInt != -1 && rhinoObject.TopoSolidTypeIdInt != 0)
                    {
                        // These ids are only wrapped back into ElementId objects. They are not
                        // checked against the document, so they may refer to elements that no
                        // longer exist.
                        rhinoObject.TopoSolidTypeId = new ElementId(rhinoObject.TopoSolidTypeIdInt);
                    }
                    if (rhinoObject.NewFamilyIdInt != -1 && rhinoObject.NewFamilyIdInt != 0)
                    {
                        rhinoObject.NewFamilyId = new ElementId(rhinoObject.NewFamilyIdInt);
                    }
                    if (rhinoObject.FamilyInstanceHostIdInt != -1 && rhinoObject.FamilyInstanceHostIdInt != 0)
                    {
                        rhinoObject.FamilyInstanceHostId = new ElementId(rhinoObject.FamilyInstanceHostIdInt);
                    }
                    if (rhinoObject.RhinoReferenceIdInt != -1 && rhinoObject.RhinoReferenceIdInt != 0)
                    {
                        rhinoObject.RhinoReferenceId = new ElementId(rhinoObject.RhinoReferenceIdInt);
                    }
                    rhinoObjIndex++;
                }
                catch (System.Exception ex)
                {
                    // The message is kept in a local variable only; no error is reported, and the
                    // object stays in the returned tree in whatever state it reached.
                    string mes1 = ex.Message;
                }
            }

            return layers;
        }

        /// <summary>
        /// Creates shared-coordinate copies of an object's shapes without moving the originals. For
        /// each shape, the element's geometry is transformed by the active project location's total
        /// transform. Solids, curves and meshes are kept, in that order, and placed in a new
        /// DirectShape of the object's RevitCategory. Shapes[index] and GeomObjects[index] are then
        /// pointed at the new element, which requires GeomObjects to have at least as many entries
        /// as Shapes. The original elements are left in the model. Needs an open transaction.
        /// </summary>
        public static void MoveToSharedCoorinteNew(InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject)
        {
            Transform totalTransform = doc.ActiveProjectLocation.GetTotalTransform();
            var shape = new ShapeGeom();
            var _GeometriesTransformedValidated = new List<GeometryObject>();

            int index = 0;
            int i = 0;
            while (i < rhinoObject.Shapes.Count)
            {
                _GeometriesTransformedValidated = new List<GeometryObject>();
                Element element = doc.GetElement(rhinoObject.Shapes[index]);
                // Regenerating before reading geometry makes sure changes made earlier in the same
                // transaction are reflected.
                doc.Regenerate();
                var geom = element.get_Geometry(new Options());
                // GetTransformed returns a transformed copy of the geometry. The source element
                // stays where it is, unlike in MoveToSharedCoorinte.
                GeometryElement transformedGeom = geom.GetTransformed(totalTransform);

                // Any other object type, such as a GeometryInstance or a point, is left out of the
                // new shape.
                List<GeometryObject> solids = transformedGeom.Where(x => x is Solid).ToList();
                List<GeometryObject> curves = transformedGeom.Where(x => x is Curve).ToList();
                List<GeometryObject> meshes = transformedGeom.Where(x => x is Mesh).ToList();

                _GeometriesTransformedValidated.AddRange(solids);
                _GeometriesTransformedValidated.AddRange(curves);
                _GeometriesTransformedValidated.AddRange(meshes);
                // The category is looked up from the Categories collection with the object's
                // RevitCategory, and the new DirectShape is created in that category.
                var category = doc.Settings.Categories[rhinoObject.RevitCategory];

                var newSolid = DirectShape.CreateElement(doc, category.Id);
                newSolid.SetShape(_GeometriesTransformedValidated);

                rhinoObject.GeomObjects[index].GeometryObjects = _GeometriesTransformedValidated;
                rhinoObject.GeomObjects[index].ShapeId = newSolid.Id;
                rhinoObject.Shapes[index] = newSolid.Id;

                index++;
                i++;
            }
        }

        /// <summary>
        /// Moves one element from project coordinates into shared coordinates in place and returns
        /// its geometry after the move. The anchor is the bottom centre of its bounding box: for
        /// Min (0,0,2) and Max (4,6,10), the centre (2,3,6) becomes (2,3,2). The element is
        /// translated so this anchor lands on its transformed position. It is then rotated about X,
        /// Y and Z axes through the new anchor, by angles read from the transform's basis. Needs an
        /// open transaction.
        /// </summary>
        public static List<GeometryObject> MoveToSharedCoorinte(Element element)
        {
            var elementBaseBoundingBox = element.get_Geometry(new Options()).GetBoundingBox();

            // Get element origin
            XYZ elementCenter = (elementBaseBoundingBox.Max + elementBaseBoundingBox.Min) / 2;
            elementCenter = new XYZ(elementCenter.X, elementCenter.Y, elementBaseBoundingBox.Min.Z);

            #region move to shared coords

            //move by shared site cordinates
            Transform totalTransform = doc.ActiveProjectLocation.GetTotalTransform();

            XYZ psudoZeroSahredCoordinates = totalTransform.OfPoint(new XYZ(0.0, 0.0, 0.0));

            var ShapeCenterNewPosition = totalTransform.OfPoint(elementCenter);
            // The move is skipped when the anchor would shift by less than 0.001 in internal
            // units, such as when the project and shared coordinates coincide.
            if (!ShapeCenterNewPosition.IsAlmostEqualTo(elementCenter, 0.001))
            {
                ElementTransformUtils.MoveElement(doc, element.Id, ShapeCenterNewPosition - elementCenter);
            }

            ProjectPosition projectPositon = doc.ActiveProjectLocation.GetProjectPosition(new XYZ(0.0, 0.0, 0.0));
            XYZ realWorldOrigin = new XYZ(projectPositon.EastWest, projectPositon.NorthSouth, projectPositon.Elevation);

            BasePoint projectBasePoint = BasePoint.GetProjectBasePoint(doc);
            _ = projectBasePoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM);
            var basisX = totalTransform.BasisX;
            var basisY = totalTransform.BasisY;
            var basisZ = totalTransform.BasisZ;

            // Extracts roll, pitch and yaw from the basis vectors. For the usual case of a site
            // rotated only about Z, BasisX.Z and BasisY.Z are 0 and BasisZ.Z is 1, so angleX and
            // angleY are 0. For a 30° rotation, BasisX = (cos30, sin30, 0), which gives angleZ =
            // atan2(0.5, 0.866) ≈ 0.5236 rad.
            var angleX = Math.Atan2(basisY.Z, basisZ.Z);
            var angleY = Math.Atan2(-basisX.Z, Math.Sqrt(basisX.X * basisX.X + basisX.Y * basisX.Y));
            var angleZ = Math.Atan2(basisX.Y, basisX.X);

            // Each rotation is applied only when its angle is not exactly zero, so an unrotated
            // site causes no rotate calls. The rotations run in X, Y, Z order around the anchor
            // point after it has been moved.
            if (angleX != 0)
            {
                var axis = Line.CreateBound(ShapeCenterNewPosition, ShapeCenterNewPosition + new XYZ(1.0, 0, 0));
                ElementTransformUtils.RotateElement(doc, element.Id, axis, angleX);
            }
            if (angleY != 0)
            {
                var axis = Line.CreateBound(ShapeCenterNewPosition, ShapeCenterNewPosition + new XYZ(0, 1.0, 0));
                ElementTransformUtils.RotateElement(doc, element.Id, axis, angleY);
            }
            if (angleZ != 0)
            {
                var axis = Line.CreateBound(ShapeCenterNewPosition, ShapeCenterNewPosition + new XYZ(0, 0, 1.0));
                ElementTransformUtils.RotateElement(doc, element.Id, axis, angleZ);
            }
            #endregion

            // Regenerates so the geometry read next reflects the move and rotations made above.
            doc.Regenerate();

            // The ElementId overload is used, so any family instance geometry comes back as symbol
            // geometry rather than placed instance geometry.
            var geometryObjs = GetGeometryObjects(element.Id);

            return geometryObjs;
        }

        /// <summary>
        /// Raises every shape of every object by the elevation of the first object's Level. For a
        /// Level at elevation 3.0, each shape moves by (0,0,3.0) whatever its current Z. The first
        /// loop records the lowest bounding-box bottom across all shapes, starting from 100000.0.
        /// The list must be non-empty and its first object must have a Level, otherwise a
        /// NullReferenceException occurs. Always returns null. Needs an open transaction.
        /// </summary>
        public static ElementId SetLevel(List<InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject> objects)
        {
            var level = objects.FirstOrDefault().Level;
            var elemForDel = new List<ElementId>();

            var pileBottomDimension = 100000.0;
            foreach (var obj in objects)
            {
                foreach (var elemId in obj.Shapes)
                {
                    var element = doc.GetElement(elemId);

                    // Regenerating inside the loop makes each bounding box reflect earlier changes
                    // in the transaction, at the cost of one regeneration per shape.
                    doc.Regenerate();

                    var elBound = element.get_Geometry(new Options()).GetBoundingBox();

                    if (pileBottomDimension > elBound.Min.Z)
                    {
                        pileBottomDimension = elBound.Min.Z;
                    }
                }
            }
            foreach (var obj in objects)
            {
                foreach (var elemId in obj.Shapes)
                {
                    var element = doc.GetElement(elemId);
                    var BaseBoundingBox = element.get_Geometry(new Options()).GetBoundingBox();

                    // Get element origin
                    var elementCenter = (BaseBoundingBox.Max + BaseBoundingBox.Min) / 2;
                    var heightDif = BaseBoundingBox.Min.Z;
                    var levelElevation = level.Elevation;
                    var levelCorrection = obj.LevelCorrection;

                    var movePoint = new XYZ(0.0, 0.0, levelElevation);

                    // MoveElement takes a displacement vector, not a target position, so the
                    // elevation is added to the shape's current Z.
                    ElementTransformUtils.MoveElement(doc, element.Id, movePoint);
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the layer tree into the document. It serializes the layers, which strips their
        /// Revit references as SerializeToJSON describes, builds the layer schema, and writes the
        /// JSON into a new DataStorage element. Every call creates another DataStorage.
        /// GetObjectsFromDataStorage reads them all and returns the tree from the last one it
        /// meets. Needs an open transaction.
        /// </summary>
        public static void StoreObjectsToDataStorage(Document doc, List<LayerElement> layers)
        {
            string json = SerializeToJSON(layers);
            DataStorage ds = DataStorage.Create(doc);
            var schemaBuilder = new SchemaBuilder(_objStorageGuid);
            // Public read lets any add-in read the entity, while Vendor write limits writing to
            // add-ins registered under _vendorId.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName(_objStorageName);

            // The field name "layers" must match the name GetObjectsFromDataStorage passes to
            // GetField.
            var fieldBuilder = schemaBuilder.AddSimpleField("layers", typeof(string));
            fieldBuilder.SetDocumentation("JSON with layers exchanged with Rhino");

            var schema = schemaBuilder.Finish();

            var entity = new Entity(schema);

            var field = schema.GetField("layers");

            entity.Set(field, json);

            ds.SetEntity(entity);
        }


        /// <summary>
        /// Returns every element carrying a Rhino-id entity, drawn from six element classes:
        /// DirectShape, FamilySymbol, FamilyInstance, TopographySurface, Toposolid and Floor.
        /// Results are concatenated in that order. If the schema is not found by name, an empty
        /// list is returned without querying the model.
        /// </summary>
        public static List<Element> GetElementWithSchema()
        {
            Schema schema = GetSchemaByName(_rhinoIdStorageName);

            if (schema == null)
            {
                return new List<Element>();
            }
            // GetEntity returns an entity whose SchemaGUID is Guid.Empty when the element has no
            // entity of that schema, so the filter keeps only tagged elements.
            var CurvesDirectShapes = new FilteredElementCollector(doc)
                .OfClass(typeof(DirectShape))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();

            var CurvesFamilySymbol = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();

            var CurvesFamilyInstance = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();

            var CurvesTopographySurface = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Architecture.TopographySurface))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();

            var CurvesToposolid = new FilteredElementCollector(doc)
                .OfClass(typeof(Toposolid))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();

            var CurvesFloor = new FilteredElementCollector(doc)
                .OfClass(typeof(Floor))
                .Where(x => x.GetEntity(schema).SchemaGUID != System.Guid.Empty)
                .ToList();
            var list = new List<Element>();
            list.AddRange(CurvesDirectShapes);
            list.AddRange(CurvesFamilySymbol);
            list.AddRange(CurvesFamilyInstance);
            list.AddRange(CurvesTopographySurface);
            list.AddRange(CurvesToposolid);
            list.AddRange(CurvesFloor);

            return list;
        }

        /// <summary>
        /// Returns the first element in the list whose stored Rhino id equals RhinoId, or null if
        /// none matches. RhinoId must parse as a Guid, or a FormatException is thrown before any
        /// element is checked. The match itself compares strings exactly, and StoreRhinoIdToElement
        /// stores Guid.ToString() in lowercase with hyphens, so an uppercase or braced string
        /// passes parsing but never matches.
        /// </summary>
        public static Element GetElementByRhinoId(string RhinoId, List<Element> elements)
        {
            var schema = GetSchemaByName(_rhinoIdStorageName);

            var rhinoGuid = Guid.Parse(RhinoId);

            foreach (var element in elements)
            {
                var e = element.GetEntity(schema);
                if (e.SchemaGUID != System.Guid.Empty)
                {
                    // The field name must match the one written by StoreRhinoIdToElement.
                    var field = schema.GetField("RhinoIdField_0001");
                    var dataStorageScrhemaRhinoId = element.GetEntity(schema).Get<string>(field);
                    if (!string.IsNullOrEmpty(dataStorageScrhemaRhinoId) && RhinoId == dataStorageScrhemaRhinoId)
                    {
                        return element;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Reads the layer tree back from the document. It returns null when there is no
        /// DataStorage or when the layer schema cannot be found by name. Each storage carrying the
        /// schema is deserialized in turn, and each result replaces the one before, so with several
        /// storages the last one visited is returned. Storages without the schema are skipped.
        /// </summary>
        public static List<LayerElement> GetObjectsFromDataStorage(Document doc)
        {
            var col = new FilteredElementCollector(doc);

            ICollection<Element> dataStorages = col.OfClass(typeof(DataStorage)).ToElements();

            List<LayerElement> layers = null;

            if (dataStorages != null && dataStorages.Count > 0)
            {
                foreach (DataStorage ds in dataStorages)
                {
                    Schema scheme = GetSchemaByName(_objStorageName);
                    if (scheme == null)
                    {
                        return null;
                    }
                    Entity e = ds.GetEntity(scheme);
                    // An empty SchemaGUID means this DataStorage holds no entity of the layer
                    // schema.
                    if (e.SchemaGUID != System.Guid.Empty)
                    {
                        string y = e.Get<string>(scheme.GetField("layers"));

                        // DerializeFromJSON resolves ids against the static doc, not the doc
                        // parameter, so the two should refer to the same document.
                        layers = DerializeFromJSON(y);
                    }
                }
            }

            return layers;
        }

        /// <summary>
        /// Tags one element with a Rhino guid by writing a string entity of the Rhino-id schema.
        /// The guid is stored with Guid.ToString(), for example in the lowercase
        /// "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" form that GetElementByRhinoId compares against.
        /// Setting the entity replaces any earlier entity of this schema on the element. Needs an
        /// open transaction.
        /// </summary>
        public static void StoreRhinoIdToElement(Document doc, ElementId Id, Guid RhinoId)
        {
            var e = doc.GetElement(Id);

            var schemaBuilder = new SchemaBuilder(_rhinoIdStorageGuid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId(_vendorId);
            schemaBuilder.SetSchemaName(_rhinoIdStorageName);

            // The field name must match the one GetElementByRhinoId reads.
            var fieldBuilder = schemaBuilder.AddSimpleField("RhinoIdField_0001", typeof(string));
            fieldBuilder.SetDocumentation("Rhino guid id");

            var schema = schemaBuilder.Finish();

            var entity = new Entity(schema);

            var field = schema.GetField("RhinoIdField_0001");

            entity.Set(field, RhinoId.ToString());

            e.SetEntity(entity);
        }

        /// <summary>
        /// Searches all schemas currently listed by Schema.ListSchemas and returns the first whose
        /// name matches ignoring case. Returns null when none matches or the list is empty.
        /// </summary>
        public static Schema GetSchemaByName(string name)
        {
            Schema schema = null;
            var schemes = Schema.ListSchemas();
            if (schemes != null && schemes.Count > 0)
            {
                foreach (Schema item in schemes)
                {
                    if (item.SchemaName.ToLower() == name.ToLower())
                    {
                        schema = item;
                        break;
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Tries to turn a triangle mesh into a closed Solid. Each triangle becomes a face with no
        /// material. The face set is declared closed, with target Solid and fallback Salvage.
        /// Returns a clone of the solid only when the builder's outcome is Solid; any other outcome
        /// returns null.
        /// </summary>
        public static Solid CreateSolid(Mesh mesh)
        {
            var triangles = new List<TessellatedFace>();

            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var meshTriangle = mesh.get_Triangle(i);
                var vertices = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();

                var tf = new TessellatedFace(vertices, ElementId.InvalidElementId);

                triangles.Add(tf);
            }

            var meshshpaBuilder = new TessellatedShapeBuilder();
            meshshpaBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            meshshpaBuilder.Target = TessellatedShapeBuilderTarget.Solid;

            // true declares the face set closed, which a solid target requires; gaps in the mesh
            // make the outcome something other than Solid.
            meshshpaBuilder.OpenConnectedFaceSet(true);

            foreach (var tessFace in triangles)
            {
                meshshpaBuilder.AddFace(tessFace);
            }

            meshshpaBuilder.CloseConnectedFaceSet();
            meshshpaBuilder.Build();
            var res = meshshpaBuilder.GetBuildResult();

            if (res.Outcome.Equals(TessellatedShapeBuilderOutcome.Solid))
            {
                // The clone is independent of the builder result object, so it can be kept after
                // the builder is discarded.
                var solid = SolidUtils.Clone((res.GetGeometricalObjects().First()) as Solid);

                return solid;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds a mesh so that every triangle carries materialId, and the optional graphics
        /// style when it is valid. First attempt: solid target with Salvage fallback, returning the
        /// result if the builder gives back a single Mesh. If it gives back a single Solid, the
        /// solid's faces are triangulated again and rebuilt with target AnyGeometry and fallback
        /// Mesh, so the result is still a Mesh. Any exception, or a result other than one object,
        /// returns null.
        /// </summary>
        public static Mesh RecreateMeshWihtMaterial(Mesh mesh, ElementId materialId, GraphicsStyle graphicStyle)
        {
            try
            {
                var triangles = new List<TessellatedFace>();

                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var meshTriangle = mesh.get_Triangle(i);
                    var vertices = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();

                    var tf = new TessellatedFace(vertices, materialId);

                    triangles.Add(tf);
                }

                var meshshpaBuilder = new TessellatedShapeBuilder();

                meshshpaBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;
                meshshpaBuilder.Target = TessellatedShapeBuilderTarget.Solid;

                if (graphicStyle != null)
                {
                    // Only a valid style id is applied, and a null style leaves the builder's
                    // default.
                    if (graphicStyle.Id != ElementId.InvalidElementId)
                    {
                        meshshpaBuilder.GraphicsStyleId = graphicStyle.Id;
                    }
                }

                meshshpaBuilder.OpenConnectedFaceSet(false);

                foreach (var tessFace in triangles)
                {
                    meshshpaBuilder.AddFace(tessFace);
                }

                meshshpaBuilder.CloseConnectedFaceSet();
                meshshpaBuilder.Build();
                var result = meshshpaBuilder.GetBuildResult();
                var objs = result.GetGeometricalObjects();
                {
                    // Results with zero or several objects fall through and return null.
                    if (objs.Count == 1)
                    {
                        if (objs[0] is Mesh)
                        {
                            return objs[0] as Mesh;
                        }
                        else if (objs[0] is Solid)
                        {
                            var solid = objs[0] as Solid;
                            var option = new Options
                            {
                                ComputeReferences = true
                            };
                            var shapeBuilder = new TessellatedShapeBuilder();

                            shapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
                            shapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;

                            if (graphicStyle != null)
                            {
                                shapeBuilder.GraphicsStyleId = graphicStyle.Id;
                            }

                            // The list is reused for the second build. Clearing it keeps the
                            // original mesh triangles from being added a second time.
                            triangles.Clear();

                            foreach (Face face in solid.Faces)
                            {
                                Mesh triangulatedMesh = face.Triangulate();
                                for (int i = 0; i < triangulatedMesh.NumTriangles; i++)
                                {
                                    MeshTriangle meshTriangle = triangulatedMesh.get_Triangle(i);
                                    List<XYZ> vertices = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();

                                    TessellatedFace tf = new TessellatedFace(vertices, materialId);

                                    triangles.Add(tf);
                                }
                            }
                            shapeBuilder.OpenConnectedFaceSet(false);
                            foreach (TessellatedFace f in triangles)
                            {
                                shapeBuilder.AddFace(f);
                            }
                            shapeBuilder.CloseConnectedFaceSet();
                            shapeBuilder.Build();
                            TessellatedShapeBuilderResult xyz = shapeBuilder.GetBuildResult();

                            var geometryObjects = xyz.GetGeometricalObjects();
                            if (geometryObjects.Count == 1)
                            {
                                return geometryObjects[0] as Mesh;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string message = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Brings an object's Revit state back in line after loading. When GeomObjects is null, or
        /// empty while the Rhino file exists, and the first shape is not a DirectShape, all shapes
        /// are deleted and the object is rebuilt from the file through RestoreRhinoObjectToRevit. A
        /// missing element counts as not a DirectShape. Otherwise the current geometry of each
        /// DirectShape is collected. FamilyInstances that are visible and imported as a category
        /// get isApplytransForm set. Needs an open transaction because shapes may be deleted and
        /// created.
        /// </summary>
        public static void CheckAndRestore(Document doc, InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject, Rhino.FileIO.File3dm inputmodel = null)
        {

            string filePath = rhinoObject.FilePath;
            var doesFileExists = File.Exists(filePath);

            if (rhinoObject.GeomObjects == null || (rhinoObject.GeomObjects.Count == 0 && doesFileExists))
            {
                var elemId = rhinoObject.Shapes.FirstOrDefault();
                var element = doc.GetElement(elemId);
                if (!(element is DirectShape))
                {
                    foreach (var shapeId in rhinoObject.Shapes)
                    {
                        _ = doc.Delete(shapeId);
                    }

                    var converter = new InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoToRevitConverter(doc);

                    // The assignment rebinds only the local parameter. The caller keeps its own
                    // reference, so it sees only changes the converter makes to the object that
                    // was passed in.
                    rhinoObject = converter.RestoreRhinoObjectToRevit(rhinoObject.FilePath, rhinoObject.Level, rhinoObject, rhinoObject.IsSharedCoordinate, inputmodel);
                    rhinoObject.isApplytransForm = true;

                    return;
                }
            }

            var shapeGeoms = new List<ShapeGeom>();

            foreach (var shapeId in rhinoObject.Shapes)
            {
                var Element = doc.GetElement(shapeId);
                if (Element is DirectShape)
                {
                    var shapeGeo = new ShapeGeom
                    {
                        ShapeId = shapeId,
                        GeometryObjects = GetGeometryObjects(shapeId)
                    };
                    shapeGeoms.Add(shapeGeo);
                }
                else if (Element is FamilyInstance && rhinoObject.IsSetVisible && rhinoObject.ImportAsCategory)
                {
                    rhinoObject.isApplytransForm = true;
                }
            }
            // GeomObjects is replaced only when every shape was a DirectShape. For example, 3
            // shapes of which 2 are DirectShapes give 2 ≠ 3, so the old GeomObjects stay.
            if (shapeGeoms.Count > 0 && shapeGeoms.Count == rhinoObject.Shapes.Count)
            {
                rhinoObject.GeomObjects = shapeGeoms;
            }
        }

        /// <summary>
        /// Reloads only the geometry of an object from its Rhino file, through
        /// RestoreOnlyRhinoGeometry. It does nothing when the file is missing or when GeomObjects
        /// already has entries. As in CheckAndRestore, the reassigned rhinoObject is local to this
        /// method.
        /// </summary>
        public static void CheckAndRestoreGeometry(Document doc, InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject)
        {
            string filePath = rhinoObject.FilePath;
            var doesFileExists = File.Exists(filePath);

            if (!doesFileExists)
            {
                return;
            }

            if (rhinoObject.GeomObjects == null || rhinoObject.GeomObjects.Count == 0)
            {
                var converter = new InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoToRevitConverter(doc);
                rhinoObject = converter.RestoreOnlyRhinoGeometry(rhinoObject.FilePath, rhinoObject.Level, rhinoObject, rhinoObject.IsSharedCoordinate);
            }
        }

        /// <summary>
        /// Finds the solids a given solid yields once it is placed through a mass family whose
        /// category carries the given material and line pattern. The family is loaded before the
        /// transaction starts, so it stays in the project after the rollback at the end. Inside the
        /// transaction, the category's material and line pattern are set, an instance is placed at
        /// the origin, and its solids are cloned. Rolling back then undoes the category change and
        /// the instance. Must be called outside an open transaction on doc, since it starts its
        /// own.
        /// </summary>
        public static List<Solid> AppLyMaterilaToSolid(Document doc, Solid solid, ElementId materialId, GraphicsStyle graphicsStyle, Autodesk.Revit.DB.Category category)
        {
            var template = GetTemplateByCategory(BuiltInCategory.OST_Mass, doc.Application.VersionNumber);
            // Template paths are relative to the machine's public documents folder.
            var commonRevitPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
            var templatePath = Path.Combine(commonRevitPath, template);
            if (!File.Exists(templatePath))
            {
                // When the template for this Revit version is missing, it is created by opening
                // the 2023 template path and saving a copy under the version-specific name. Both
                // paths come from GetTemplateByCategory with OST_Mass.
                var moreCommonRevitPath = GetTemplateByCategory(BuiltInCategory.OST_Mass, "2023");
                var location = Path.Combine(commonRevitPath, moreCommonRevitPath);

                var _doc = doc.Application.NewFamilyDocument(location);
                var optionsOT = new SaveAsOptions();
                optionsOT.OverwriteExistingFile = true;
                _doc.SaveAs(templatePath, optionsOT);
                _doc.Close(false);
            }

            var mat = doc.GetElement(materialId) as Material;

            // The solid is placed as a FreeFormElement inside a new family document built from the
            // template, and that family document is closed without saving once it has been loaded.
            var famDoc = doc.Application.NewFamilyDocument(templatePath);
            var trFreeForm = new Transaction(famDoc, "ShapeForDraw");
            trFreeForm.Start();

            _ = FreeFormElement.Create(famDoc, solid);
            famDoc.Regenerate();
            trFreeForm.Commit();

            var option = new InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.FamilyOption();

            var family = (famDoc.LoadFamily(doc, option));
            _ = famDoc.Close(false);
            var symbol = doc.GetElement(family.GetFamilySymbolIds().FirstOrDefault()) as FamilySymbol;

            var tr = new Transaction(doc);
            tr.Start("SetMaterial");

            _ = category.Material;

            category.Material = mat;

            if (graphicsStyle != null)
            {
                // The line pattern is taken from the graphics style's own category for the same
                // style type, and copied onto the target category.
                var lineCategoryPattern = graphicsStyle.GraphicsStyleCategory.GetLinePatternId(graphicsStyle.GraphicsStyleType);
                category.SetLinePatternId(lineCategoryPattern, graphicsStyle.GraphicsStyleType);
                doc.Regenerate();
            }

            symbol.Activate();
            var inst = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            doc.Regenerate();

            // The tiny area threshold drops empty solids. Cloning keeps the results usable after
            // RollBack removes the instance they came from.
            var solids = inst.get_Geometry(new Options()).Where(x => x != null).Where(x => x is Solid).Cast<Solid>().Where(x => x.SurfaceArea > 0.00000000000000000001).Select(Autodesk.Revit.DB.SolidUtils.Clone).ToList();

            _ = tr.RollBack();
            return solids;
        }

        /// <summary>
        /// Builds a new list on every call of the categories offered for family creation; entries
        /// appear in the order shown. OST_Toposolid is appended only when the application version
        /// string is exactly "2024" or "2025". Reads the static doc, so it must be set first.
        /// </summary>
        public static List<BuiltInCategory> GetCategoriesForFamily()
        {
            var categories = new List<BuiltInCategory>
            {
                (BuiltInCategory)(-2000176),
                (BuiltInCategory)(-2000908),
                (BuiltInCategory)(-2000177),
                BuiltInCategory.OST_Columns,
                BuiltInCategory.OST_GenericModel,
                BuiltInCategory.OST_CurtainWallPanels,
                BuiltInCategory.OST_DataDevices,
                BuiltInCategory.OST_ElectricalEquipment,
                BuiltInCategory.OST_ElectricalEquipment,
                BuiltInCategory.OST_ElectricalFixtures,
                BuiltInCategory.OST_Entourage,
                BuiltInCategory.OST_FireAlarmDevices,
                BuiltInCategory.OST_FurnitureSystems,
                BuiltInCategory.OST_LightingFixtures,
                BuiltInCategory.OST_MechanicalEquipment,
                (BuiltInCategory)(-2000948),
                (BuiltInCategory)(-2000949),
                BuiltInCategory.OST_SpecialityEquipment,
                BuiltInCategory.OST_StructuralColumns,
                BuiltInCategory.OST_StructuralFoundation,
                BuiltInCategory.OST_StructuralStiffener,
                BuiltInCategory.OST_StructuralTruss,
                BuiltInCategory.OST_TelephoneDevices,
                BuiltInCategory.OST_Planting,
                BuiltInCategory.OST_Furniture,
                BuiltInCategory.OST_Site,
                BuiltInCategory.OST_Windows,
                BuiltInCategory.OST_Doors,
                BuiltInCategory.OST_Parking,
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_Stairs,
                BuiltInCategory.OST_Ceilings,
                BuiltInCategory.OST_Roofs,
                BuiltInCategory.OST_Walls,
                BuiltInCategory.OST_Topography
            };

            if (doc.Application.VersionNumber == "2024" || doc.Application.VersionNumber == "2025")
            {
                categories.Add(BuiltInCategory.OST_Toposolid);
            }

            return categories;
        }

        /// <summary>
        /// Builds a relative template path from the version-specific mass template name, followed
        /// by templatename and ".rfa". The `+=` inside the interpolation appends templatename once,
        /// and the extension is added after it.
        /// </summary>
        public static string GetTemplateByName(string templatename, string revitVersion)
        {
            var template = "LorriRen\\Templates\\RevitFamilyTemplates\\";
            switch (revitVersion)
            {
                case "2022":
                    template += "Metric Mass.rft";
                    break;
                case "2023":
                    template += "Metric Mass.rft";
                    break;
                case "2024":
                    template += "2024\\Metric Mass.rft";
                    break;
                case "2025":
                    template += "2025\\Revit Metric Mass";
                    break;
                default:
                    template += "Metric Mass.rft";
                    break;
            }
            template = $"{template += templatename}.rfa";
            return template;
        }

        /// <summary>
        /// Builds a relative family template path in three parts, resolved later against the public
        /// documents folder: a version-specific part, a category-specific prefix, and the suffix
        /// "metric_.rfa". Versions other than 2024 and 2025 take the same part as 2022 and 2023.
        /// Categories not listed use "generic_mass_".
        /// </summary>
        public static string GetTemplateByCategory(BuiltInCategory category, string revitVersion)
        {
            var template = "LorriRen\\Templates\\RevitFamilyTemplates\\";
            switch (revitVersion)
            {
                case "2022":
                    template += "Metric Mass.rft";
                    break;
                case "2023":
                    template += "Metric Mass.rft";
                    break;
                case "2024":
                    template += "2024\\Metric Mass.rft";
                    break;
                case "2025":
                    template += "2025\\Revit Metric Mass";
                    break;
                default:
                    template += "Metric Mass.rft";
                    break;
            }
            // Example: OST_Mass with version "2024" appends "2024\\Metric Mass.rft", then "mass_",
            // then "metric_.rfa", giving "…\\2024\\Metric Mass.rftmass_metric_.rfa".
            // OST_SpecialityEquipment adds an empty prefix, so its path goes straight to the
            // suffix.
            switch (category)
            {
                case (BuiltInCategory)(-2000176):
                    template += "contour_";
                    break;
                case (BuiltInCategory)(-2000908):
                    template += "cable_";
                    break;
                case (BuiltInCategory)(-2000177):
                    template += "edges_";
                    break;
                case BuiltInCategory.OST_Columns:
                    template += "column_";
                    break;
                case BuiltInCategory.OST_CurtainWallPanels:
                    template += "panel_";
                    break;
                case BuiltInCategory.OST_DataDevices:
                    template += "data_device_";
                    break;
                case BuiltInCategory.OST_ElectricalEquipment:
                    template += "electrical_";
                    break;
                case BuiltInCategory.OST_ElectricalFixtures:
                    template += "electrical_fixture_";
                    break;
                case BuiltInCategory.OST_Entourage:
                    template += "entourage_";
                    break;
                case BuiltInCategory.OST_FireAlarmDevices:
                    template += "fire_alarm_";
                    break;
                case BuiltInCategory.OST_Mass:
                    template += "mass_";
                    break;
                case BuiltInCategory.OST_FurnitureSystems:
                    template += "furniture_system_";
                    break;
                case BuiltInCategory.OST_LightingFixtures:
                    template += "lighting_fixture_";
                    break;
                case BuiltInCategory.OST_MechanicalEquipment:
                    template += "HVAC_";
                    break;
                case (BuiltInCategory)(-2000948):
                    template += "corners_";
                    break;
                case (BuiltInCategory)(-2000949):
                    template += "mullions_";
                    break;
                case BuiltInCategory.OST_SpecialityEquipment:
                    template += "";
                    break;
                case BuiltInCategory.OST_StructuralColumns:
                    template += "structural_column_";
                    break;
                case BuiltInCategory.OST_StructuralFoundation:
                    template += "structural_foundation_";
                    break;
                case BuiltInCategory.OST_StructuralStiffener:
                    template += "structural_stiffener_";
                    break;
                case BuiltInCategory.OST_StructuralTruss:
                    template += "structural_truss_";
                    break;
                case BuiltInCategory.OST_TelephoneDevices:
                    template += "telephone_device_";
                    break;
                case BuiltInCategory.OST_Planting:
                    template += "planting_";
                    break;
                case BuiltInCategory.OST_Furniture:
                    template += "furniture_";
                    break;
                case BuiltInCategory.OST_Site:
                    template += "site_";
                    break;
                case BuiltInCategory.OST_Windows:
                    template += "window_";
                    break;
                case BuiltInCategory.OST_Doors:
                    template += "door_";
                    break;
                case BuiltInCategory.OST_Parking:
                    template += "parking_";
                    break;
                case BuiltInCategory.OST_GenericModel:
                    template += "generic_mass_";
                    break;
                case BuiltInCategory.OST_Floors:
                    template += "floor_";
                    break;
                case BuiltInCategory.OST_Stairs:
                    template += "stair_";
                    break;
                case BuiltInCategory.OST_Ceilings:
                    template += "ceiling_";
                    break;
                case BuiltInCategory.OST_Roofs:
                    template += "roof_";
                    break;
                case BuiltInCategory.OST_Walls:
                    template += "wall_";
                    break;
                case BuiltInCategory.OST_Topography:
                    template += "topography_";
                    break;
                case BuiltInCategory.OST_Toposolid:
                    template += "generic_model_";
                    break;
                default:
                    template += "generic_mass_";
                    break;
            }

            template += "metric_.rfa";

            return template;
        }

        /// <summary>
        /// Returns every GraphicsStyle element in the active UI document, whatever its category,
        /// not only line styles. Reads uiApp rather than the static doc.
        /// </summary>
        public static List<GraphicsStyle> GetAllLineGraphicsStyles(Autodesk.Revit.UI.UIApplication uiApp)
        {
            var lineGraphicalElements = new List<GraphicsStyle>();
            var doc = uiApp.ActiveUIDocument.Document;
            var col = new FilteredElementCollector(doc);

            var grStyles = col.OfClass(typeof(GraphicsStyle)).ToElements();

            var allLinearstyles = col.OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>().ToList();
            return allLinearstyles;
        }

        /// <summary>
        /// Returns every line pattern element in the active UI document, sorted by name with the
        /// default string comparer.
        /// </summary>
        public static List<LinePatternElement> GetAllLinePatternStyles(Autodesk.Revit.UI.UIApplication uiApp)
        {
            var linePatterns = new List<LinePatternElement>();
            var doc = uiApp.ActiveUIDocument.Document;
            var col = new FilteredElementCollector(doc);

            var allLinePatterns = col.OfClass(typeof(LinePatternElement)).ToElements();

            var allLinearstyles = col.OfClass(typeof(LinePatternElement)).Cast<LinePatternElement>().ToList();

            allLinearstyles = allLinearstyles.OrderBy(x => x.Name).ToList();
            return allLinearstyles;
        }

        /// <summary>
        /// Joins guids with the delimiter. Two guids give "g1;g2", and an empty list gives an empty
        /// string.
        /// </summary>
        private static string ConvertGuidListToString(List<Guid> guidList, string delimiter = ";")
        {
            string delimitedString = string.Join(delimiter, guidList.Select(g => g.ToString()));
            return delimitedString;
        }

        /// <summary>
        /// Splits on the delimiter and drops empty pieces, so "" gives an empty list and a trailing
        /// ";" is tolerated. Any piece that is not a guid throws a FormatException.
        /// </summary>
        private static List<Guid> ConvertStringToGuidList(string delimitedString, string delimiter = ";")
        {
            List<Guid> guidList = delimitedString.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries)
                                                .Select(s => Guid.Parse(s))
                                                .ToList();
            return guidList;
        }


        /// <summary>
        /// Creates a TopographySurface from a mesh's own vertex list and its triangle indices, with
        /// degenerate triangles dropped by GetFacets. A null mesh or any exception from creation
        /// returns null. Needs an open transaction or subtransaction.
        /// </summary>
        public static Autodesk.Revit.DB.Architecture.TopographySurface CreateFromMesh(Document document, Mesh mesh)
        {
            try
            {
                if (mesh == null)
                {
                    return null;
                }

                IList<XYZ> vertices = mesh.Vertices;
                IList<PolymeshFacet> facets = GetFacets(mesh);

                return Autodesk.Revit.DB.Architecture.TopographySurface.Create(document, vertices, facets);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a TopographySurface from loose triangles. Near-equal points are first merged
        /// into one vertex list, and each triangle is then re-indexed against that list. A null
        /// list or any exception returns null.
        /// </summary>
        public static Autodesk.Revit.DB.Architecture.TopographySurface CreateFromTriangles(Document document, List<MeshTriangle> triangles)
        {
            try
            {
                if (triangles == null)
                {
                    return null;
                }

                List<XYZ> vertices = GetVertices(triangles).ToList();
                IList<PolymeshFacet> facets = GetFacetsReindexed(triangles, vertices);

                return Autodesk.Revit.DB.Architecture.TopographySurface.Create(document, vertices, facets);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Iterates the triangles in the mesh to create a polymesh facet for each.
        /// </summary>
        /// <param name="mesh">A Mesh containing the triangles composing the topography.</param>
        public static IList<PolymeshFacet> GetFacets(Mesh mesh)
        {
            //Get facets from triangles
            IList<PolymeshFacet> facets = Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .Select(GetPolymeshFacet)
                .Where(x => x != null)
                .ToList();
            return facets;
        }

        /// <summary>
        /// Collects each distinct vertex once, in the order first met, using IsAlmostEqualTo. Two
        /// triangles sharing an edge give 4 vertices, not 6. The check scans the list for every
        /// vertex, so the cost grows with the square of the vertex count.
        /// </summary>
        public static IList<XYZ> GetVertices(List<MeshTriangle> triangles)
        {
            var vertexs = new List<XYZ>();
            foreach (MeshTriangle t in triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    XYZ vertex = t.get_Vertex(i);
                    if (!vertexs.Any(x => x.IsAlmostEqualTo(vertex)))
                    {
                        vertexs.Add(vertex);
                    }

                }
            }
            return vertexs;
        }

        /// <summary>
        /// Iterates the triangles to create a polymesh facet for each.
        /// </summary>
        /// <param name="triangles">The triangles composing the topography.</param>
        public static IList<PolymeshFacet> GetFacets(List<MeshTriangle> triangles)
        {
            //Get facets from triangles
            IList<PolymeshFacet> facets = triangles
                .Select(GetPolymeshFacet)
                .Where(x => x != null)
                .ToList();
            return facets;
        }

        /// <summary>
        /// Maps every triangle to indices into the given vertex list. Triangles that are degenerate
        /// or have a corner missing from the list are dropped.
        /// </summary>
        public static IList<PolymeshFacet> GetFacetsReindexed(List<MeshTriangle> triangles, List<XYZ> vertices)
        {
            //Get facets from triangles
            IList<PolymeshFacet> facets = triangles
                .Select(x => GetPolymeshFacet(x, vertices))
                .Where(x => x != null)
                .ToList();
            return facets;
        }

        /// <summary>
        /// Returns a facet whose indices point into the given vertex list. The three corners are
        /// first passed to an RTreeXYZComparer with tolerance 0.00001. If fewer than three distinct
        /// points come back, the triangle has collapsed and null is returned. Each corner is then
        /// matched to the first near-equal vertex in the list.
        /// </summary>
        public static PolymeshFacet GetPolymeshFacet(MeshTriangle meshTriangle, List<XYZ> vertices)
        {
            var comparer = new InsertCivilData.Entities.RTreeXYZComparerNS.RTreeXYZComparer();
            List<XYZ> points = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();


            List<XYZ> res = comparer.InitialiseAndDistinct(points, 0.00001, true);

            if (res.Count != 3)
            {
                return null;
            }

            // When no vertex matches, FirstOrDefault gives null, IndexOf(null) gives -1, and the
            // check below turns that into a null facet.
            var point0 = vertices.IndexOf(vertices.Where(x => x.IsAlmostEqualTo(points[0])).FirstOrDefault());
            var point1 = vertices.IndexOf(vertices.Where(x => x.IsAlmostEqualTo(points[1])).FirstOrDefault());
            var point2 = vertices.IndexOf(vertices.Where(x => x.IsAlmostEqualTo(points[2])).FirstOrDefault());

            if (point0 != -1 && point1 != -1 && point2 != -1)
            {
                return new PolymeshFacet(point0, point1, point2);
            }
            return null;
        }

        /// <summary>
        /// Same degenerate-triangle check as the overload above, but the facet uses the triangle's
        /// own indices into its source mesh, so the result only fits that mesh's vertex list.
        /// </summary>
        public static PolymeshFacet GetPolymeshFacet(MeshTriangle meshTriangle)
        {
            var comparer = new InsertCivilData.Entities.RTreeXYZComparerNS.RTreeXYZComparer();

            var points = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();

            var res = comparer.InitialiseAndDistinct(points, 0.00001, true);

            if (res.Count != 3)
            {
                return null;
            }

            return new PolymeshFacet(
                   (int)meshTriangle.get_Index(0),
                   (int)meshTriangle.get_Index(1),
                   (int)meshTriangle.get_Index(2)
                   );
        }

        /// <summary>
        /// Tests whether an element can become topography. It runs the full creation with rollback
        /// and reports whether a surface came back. The surface itself is undone, so only its
        /// null-ness is used.
        /// </summary>
        public static bool TryCreateTopographyFromElement(Element element)
        {
            Autodesk.Revit.DB.Architecture.TopographySurface top = CreateTopographyFromElement(element, true);
            bool result = top != null;
            return result;
        }
        /// <summary>
        /// Treats a solid as flat when three conditions hold. All upward planar faces must share
        /// one height, all downward planar faces must share one height, and every other face must
        /// be vertical, all after rounding to _roundValue places. Top faces at 3.0004 and 2.9996
        /// both round to 3.0 and count as one level. Empty face groups pass, because All on an
        /// empty list is true and First is then never called.
        /// </summary>
        static bool IsFlatSolid(Solid solid)
        {
            var facesOfSolid = solid.Faces.Cast<Face>().ToList();

            var topFlatFaces = facesOfSolid.OfType<PlanarFace>()
                .Where(x => Math.Round(x.FaceNormal.Z, _roundValue).Equals(1.0)).ToList();

            var bottomFlatFaces = facesOfSolid.OfType<PlanarFace>()
                .Where(x => Math.Round(x.FaceNormal.Z, _roundValue).Equals(-1.0)).ToList();

            var otherFaces = facesOfSolid.Except(topFlatFaces).Except(bottomFlatFaces).ToList();

            // ComputeNormal at UV (0,0) samples each remaining face at a single point, so a curved
            // side face is judged only by its normal there.
            var resultIsFlat = bottomFlatFaces.All(x => Math.Round(x.Origin.Z, _roundValue).Equals(Math.Round(bottomFlatFaces.First().Origin.Z, _roundValue))) &&
                topFlatFaces.All(x => Math.Round(x.Origin.Z, _roundValue).Equals(Math.Round(topFlatFaces.First().Origin.Z, _roundValue))) &&
                    otherFaces.All(x => Math.Round(x.ComputeNormal(new UV()).Z, _roundValue).Equals(0.0));

            bool res = resultIsFlat;

            return res;
        }

        /// <summary>
        /// Uses the same flatness test as IsFlatSolid and, for a flat solid, returns the
        /// triangulation of its first upward face only. Returns null when the solid is not flat or
        /// has no upward face, and further top faces are ignored.
        /// </summary>
        private static Mesh GetTopAsMesh(Solid solid)
        {
            var facesOfSolid = solid.Faces.Cast<Face>().ToList();

            var topFlatFaces = facesOfSolid.OfType<PlanarFace>()
                .Where(x => Math.Round(x.FaceNormal.Z, _roundValue).Equals(1.0))
                .ToList();

            var bottomFlatFaces = facesOfSolid.OfType<PlanarFace>()
                .Where(x => Math.Round(x.FaceNormal.Z, _roundValue).Equals(-1.0))
                .ToList();

            var otherFaces = facesOfSolid.Except(topFlatFaces).Except(bottomFlatFaces).ToList();

            var resultIsFlat = bottomFlatFaces.All(x => Math.Round(x.Origin.Z, _roundValue).Equals(Math.Round(bottomFlatFaces.First().Origin.Z, _roundValue))) &&
                topFlatFaces.All(x => Math.Round(x.Origin.Z, _roundValue).Equals(Math.Round(topFlatFaces.First().Origin.Z, _roundValue))) &&
                    otherFaces.All(x => Math.Round(x.ComputeNormal(new UV()).Z, _roundValue).Equals(0.0));

            if (resultIsFlat)
            {
                var meshes = new List<Mesh>();

                if (topFlatFaces.Count > 0)
                {
                    meshes = topFlatFaces.Select(x => x.Triangulate()).ToList();

                    return meshes.FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// Tries to build a TopographySurface from an element's geometry. It starts a transaction
        /// when the document is not modifiable, or a subtransaction inside one already open. Meshes
        /// go straight to CreateFromMesh. Solids go first through SolidToMesh, then through
        /// GetTopAsMesh. When both fail, a GeometryAnalyzer is asked for the top topography. Each
        /// solid or mesh replaces the result, so the last one decides what is returned. With
        /// IsRollBack the work is undone, and the returned surface refers to a rolled-back element.
        /// </summary>
        public static Autodesk.Revit.DB.Architecture.TopographySurface CreateTopographyFromElement(Element element, bool IsRollBack = false)
        {
            if (element == null) { return null; }

            Document document = element.Document;
            Autodesk.Revit.DB.Architecture.TopographySurface result = null;

            Autodesk.Revit.DB.Transaction transaction = new Transaction(document);
            Autodesk.Revit.DB.SubTransaction subTransaction = new SubTransaction(document);

            if (!document.IsModifiable)
            {
                transaction.Start("tx_CreateTopographyFromMesh");
            }
            else
            {
                subTransaction.Start();
            }

            var geometryElement = element.get_Geometry(new Options());

            foreach (GeometryObject item in geometryElement)
            {
                if (item is Mesh mesh)
                {
                    result = CreateFromMesh(document, mesh);
                }
                else if (item is Solid solid)
                {
                    var mesh2 = SolidToMesh(solid);

                    result = CreateFromMesh(document, mesh2);

                    if (result == null)
                    {
                        mesh2 = GetTopAsMesh(solid);
                        result = CreateFromMesh(document, mesh2);
                    }
                }

                // The analyzer fallback runs only for solids and meshes that the direct routes
                // could not turn into a surface.
                if ((item is Solid || item is Mesh) && result == null)
                {
                    Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.GeometryAnalyzer geometryAnalyzer = new Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.GeometryAnalyzer(document, item);

                    result = geometryAnalyzer.GetTopTopography();
                }
            }

            // Only the scope started above is ended; HasStarted is false for the other one, so the
            // checks never commit or roll back a scope that was not opened.
            if (transaction.HasStarted())
            {
                if (IsRollBack)
                {
                    transaction.RollBack();
                }
                else
                {
                    transaction.Commit();
                }
            }

            if (subTransaction.HasStarted())
            {
                if (IsRollBack)
                {
                    subTransaction.RollBack();
                }
                else
                {
                    subTransaction.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Works like CreateTopographyFromElement but reads the geometry stored in the first
        /// ShapeGeom of the object rather than asking an element, and uses the static doc. Returns
        /// null without opening any scope when GeomObjects is null or empty.
        /// </summary>
        public static Autodesk.Revit.DB.Architecture.TopographySurface CreateTopographyFromRhinoObj(InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject rhinoObject, bool IsRollBack = false)
        {
            if (rhinoObject.GeomObjects == null || !(rhinoObject.GeomObjects.Count > 0))
            {
                return null;
            }

            // Only the first shape's geometry is tried; further ShapeGeom entries are ignored.
            var geometryObjects = rhinoObject.GeomObjects.FirstOrDefault().GeometryObjects;

            Autodesk.Revit.DB.Architecture.TopographySurface result = null;

            Autodesk.Revit.DB.Transaction transaction = new Transaction(doc);
            Autodesk.Revit.DB.SubTransaction subTransaction = new SubTransaction(doc);

            if (!doc.IsModifiable)
            {
                transaction.Start("tx_CreateTopographyFromMesh");
            }
            else
            {
                subTransaction.Start();
            }

            foreach (GeometryObject item in geometryObjects)
            {
                if (item is Mesh mesh)
                {
                    result = CreateFromMesh(doc, mesh);
                }
                else if (item is Solid solid)
                {
                    var mesh2 = SolidToMesh(solid);

                    result = CreateFromMesh(doc, mesh2);

                    if (result == null)
                    {
                        mesh2 = GetTopAsMesh(solid);
                        result = CreateFromMesh(doc, mesh2);
                    }
                }

                if ((item is Solid || item is Mesh) && result == null)
                {
                    Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.GeometryAnalyzer geometryAnalyzer = new Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.GeometryAnalyzer(doc, item);

                    result = geometryAnalyzer.GetTopTopography();
                }
            }

            if (transaction.HasStarted())
            {
                if (IsRollBack)
                {
                    transaction.RollBack();
                }
                else
                {
                    transaction.Commit();
                }
            }

            if (subTransaction.HasStarted())
            {
                if (IsRollBack)
                {
                    subTransaction.RollBack();
                }
                else
                {
                    subTransaction.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Collects the meshes, solids and curves of an element with default options. Top-level
        /// solids are kept at any volume. Contents of a GeometryInstance are read with
        /// GetSymbolGeometry, so they are in the family's own coordinates and not placed where the
        /// instance sits. Inside instances, zero-volume solids are dropped. Points and other object
        /// types are never returned.
        /// </summary>
        public static List<GeometryObject> GetGeometryObjects(ElementId elemId)
        {
            var element = doc.GetElement(elemId);

            var geoms = new List<GeometryObject>();

            var geometry = element.get_Geometry(new Options());

            foreach (var item in geometry)
            {
                if (item is Mesh mesh)
                {
                    geoms.Add(mesh);
                }
                else if (item is Solid solid)
                {
                    geoms.Add(solid);
                }
                else if (item is Curve curve)
                {
                    geoms.Add(curve);
                }
                else if (item is GeometryInstance instance)
                {
                    foreach (var geomObj in instance.GetSymbolGeometry())
                    {
                        if (geomObj is Solid && geomObj is Solid solidInst && solidInst.Volume > 0)
                        {
                            geoms.Add(geomObj);
                        }
                        else if (geomObj is Mesh meshInst)
                        {
                            geoms.Add(meshInst);
                        }
                        else if (geomObj is Curve curveInst)
                        {
                            geoms.Add(curveInst);
                        }
                    }
                }
            }
            return geoms;
        }

        /// <summary>
        /// Creates and loads the family used as a Rhino reference marker, and returns its first
        /// type. A generic model template is ensured first; if the version-specific file is
        /// missing, it is created by saving from the 2023 template path. A family document built
        /// from the template is saved to the temp folder, given a type named RHINO_POINT_NAME, and
        /// loaded into doc. The family is then renamed in its own transaction. Must be called
        /// outside an open transaction on doc.
        /// </summary>
        public static FamilySymbol GetRhinoReferencePoint()
        {
            var revitVersion = doc.Application.VersionNumber;

            var template = GetTemplateByCategory(BuiltInCategory.OST_GenericModel, revitVersion);
            var commonRevitPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
            var templatePath = Path.Combine(commonRevitPath, template);

            // A folder for the Revit version is created under the public documents folder if it
            // does not exist.
            var folderPath = Path.Combine(commonRevitPath + "\\LorriRen\\Families", revitVersion);

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            if (!File.Exists(templatePath))
            {
                var t = GetTemplateByCategory(BuiltInCategory.OST_GenericModel, "2023");
                var p = Path.Combine(commonRevitPath, t);

                var d = doc.Application.NewFamilyDocument(p);
                var o = new SaveAsOptions();
                o.OverwriteExistingFile = true;
                d.SaveAs(templatePath, o);
                d.Close(false);
            }

            var option = new InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.FamilyOption();

            var famDoc = doc.Application.NewFamilyDocument(templatePath);
            var saveAsOptions = new SaveAsOptions();
            saveAsOptions.OverwriteExistingFile = true;

            // Saving under the temp folder as RHINO_POINT_NAME + ".rfa" overwrites any file left
            // by an earlier call.
            var filePath = Path.Combine(Path.GetTempPath(), RHINO_POINT_NAME + ".rfa");

            famDoc.SaveAs(filePath, saveAsOptions);

            var fMgr = famDoc.FamilyManager;

            var tr = new Transaction(famDoc, "AddFamilyType");
            tr.Start();

            var newFamType = fMgr.NewType(RHINO_POINT_NAME);

            famDoc.Regenerate();
            _ = tr.Commit();
            famDoc.Save();

            var family = (famDoc.LoadFamily(doc, option));

            tr = new Transaction(doc, "tx_CreateTopographyFromMesh");
            _ = tr.Start();
            family.Name = RHINO_POINT_NAME;

            _ = tr.Commit();

            FamilySymbol symbol = null;
            // The first id from GetFamilySymbolIds is taken; with more than one type, which one
            // comes back depends on that order.
            foreach (var Id in family.GetFamilySymbolIds())
            {
                symbol = doc.GetElement(Id) as FamilySymbol;

                break;
            }

            famDoc.Save();

            _ = famDoc.Close();

            return symbol;
        }

        /// <summary>
        /// Finds the location point Revit gives a group made of the given elements. A temporary
        /// group is created and regenerated so its Location is set. The point is read, then the
        /// group is ungrouped and its GroupType deleted so no group remains. Needs an open
        /// transaction, and the ids must be elements that can be grouped.
        /// </summary>
        public static XYZ GetRhinoCentralPoint(List<ElementId> Ids)
        {
            var centralPoint = new XYZ();

            var chilsGroup = doc.Create.NewGroup(Ids);
            doc.Regenerate();

            var location = chilsGroup.Location as LocationPoint;

            centralPoint = location.Point;

            //ungroup
            chilsGroup.UngroupMembers();

            _ = doc.Delete(chilsGroup.GroupType.Id);
            return centralPoint;
        }

        /// <summary>
        /// Returns the first name of the form symbol name + "_" + n, with n counting from 1, that
        /// no FamilySymbol in the document uses. With "Box_1" and "Box_2" taken, "Box" yields
        /// "Box_3". Names are compared exactly against every family's types, not only the symbol's
        /// own family.
        /// </summary>
        public static string GetNextDuplicateSymbolName(FamilySymbol symbol)
        {
            int count = 1;

            while (true)
            {
                var FamilyName = symbol.Name + "_" + count.ToString();

                var col = new FilteredElementCollector(doc);
                _ = col.OfClass(typeof(FamilySymbol));
                var symbols = col.Where(x => x.Name == FamilyName).ToList();
                var existSymbol = (FamilySymbol)symbols.FirstOrDefault();
                if (existSymbol == null)
                {
                    return FamilyName;
                }
                count++;
            }
        }

        public static bool IsWorksetsEnabled()
        {
            var worksetTable = doc.GetWorksetTable();

            _ = doc.IsWorkshared;

            // This reads true only in a workshared project.
            bool IsWorkset = doc.IsWorkshared;

            return IsWorkset;
        }

        /// <summary>
        /// Writes a group's workset and comment from dictionaries keyed by exact file path. The
        /// workset is written only when isWorkSetEnabled is true and the path is a key, and it is
        /// set through ELEM_PARTITION_PARAM as the workset's integer id. Because of short-circuit
        /// evaluation, WorksetFilesDictionary is never touched when isWorkSetEnabled is false,
        /// while CommentFilesDictionary is always read. Needs an open transaction.
        /// </summary>
        public static void SetGroupParameters(bool isWorkSetEnabled, Group group, string filepath, Dictionary<string, Workset> WorksetFilesDictionary, Dictionary<string, string> CommentFilesDictionary)
        {
            if (isWorkSetEnabled && WorksetFilesDictionary.ContainsKey(filepath))
            {
                Parameter param = group.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                _ = param.Set(WorksetFilesDictionary[filepath].Id.IntegerValue);
            }
            if (CommentFilesDictionary.ContainsKey(filepath))
            {
                Parameter param = group.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                _ = param.Set(CommentFilesDictionary[filepath]);
            }
        }

        /// <summary>
        /// Gathers the distinct non-empty Comments values from direct shapes, family instances,
        /// topography surfaces, toposolids and floors, and returns them sorted. Duplicates are
        /// removed with an exact, case-sensitive string match.
        /// </summary>
        public static List<string> GetAllComments()
        {
            var elems = new List<Element>();
            var comments = new List<string>();

            var CurvesDirectShapes = new FilteredElementCollector(doc)
                .OfClass(typeof(DirectShape))
                .ToList();

            var CurvesFamilyInstance = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .ToList();
            var CurvesTopographySurface = new FilteredElementCollector(doc)
               .OfClass(typeof(Autodesk.Revit.DB.Architecture.TopographySurface))
               .ToList();

            var CurvesToposolid = new FilteredElementCollector(doc)
                .OfClass(typeof(Toposolid))
                .ToList();

            var CurvesFloor = new FilteredElementCollector(doc)
                .OfClass(typeof(Floor))
                .ToList();

            elems = new List<Element>();
            elems.AddRange(CurvesDirectShapes);
            elems.AddRange(CurvesFamilyInstance);
            elems.AddRange(CurvesTopographySurface);
            elems.AddRange(CurvesToposolid);
            elems.AddRange(CurvesFloor);

            foreach (var elem in elems)
            {
                var param = elem.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                if (param != null)
                {
                    if (!string.IsNullOrEmpty(param.AsString()) && !comments.Contains(param.AsString()))
                    {
                        comments.Add(param.AsString());
                    }
                }
            }

            return comments.OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Returns the user-created worksets of the document. System and view worksets are excluded
        /// by OfKind.
        /// </summary>
        public static List<Workset> GetAllWorkets()
        {
            var filterComb = new FilteredWorksetCollector(doc);
            _ = filterComb.OfKind(WorksetKind.UserWorkset);
            var allWorkingSets = filterComb.ToList();

            if (allWorkingSets != null)
            {
                return allWorkingSets;
            }
            else
            {
                return new List<Workset>();
            }
        }

        /// <summary>
        /// Copies the document's phases into a list in the order the Phases collection gives them.
        /// </summary>
        public static List<Phase> GetAllPhases()
        {
            var phases = new List<Phase>();

            foreach (Phase ph in doc.Phases)
            {
                phases.Add(ph);
            }
            return phases;
        }

        /// <summary>
        /// Returns the user workset whose integer id matches, or null when none does.
        /// </summary>
        public static Workset GetWorksetById(int worksetId)
        {
            var filterComb = new FilteredWorksetCollector(doc);

            IEnumerable<Workset> res = filterComb.OfKind(WorksetKind.UserWorkset)
                .Where(ws => ws.Id.IntegerValue == worksetId);

            var result = res.FirstOrDefault();

            return result;
        }
        /// <summary>
        /// Fills in CanCreateTopography for each object, keeping answers already found. Objects
        /// whose Category is "OST_Toposolid" are always marked as unable. Objects still Unknown are
        /// tested by a rolled-back creation attempt on their first shape, through
        /// TryCreateTopographyFromElement. That attempt opens its own transaction or
        /// subtransaction, so the call works both inside and outside an open transaction.
        /// </summary>
        public static void GheckGeometryForTopo(List<InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject> rhinoObjects)
        {
            foreach (var rhinoObject in rhinoObjects)
            {
                const string toposildCategoryName = "OST_Toposolid";

                if (rhinoObject.Category == toposildCategoryName)
                {
                    rhinoObject.CanCreateTopography = InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography;
                    continue;
                }

                if (rhinoObject.CanCreateTopography == InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.Unknown)
                {
                    var element = doc.GetElement(rhinoObject.Shapes.FirstOrDefault());
                    var canBeTopo = Utilities.TryCreateTopographyFromElement(element);
                    if (canBeTopo)
                    {
                        rhinoObject.CanCreateTopography = InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanCreateTopography;
                    }
                    else
                    {
                        rhinoObject.CanCreateTopography = InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.CheckTopography.CanNotCreateTopography;
                    }
                }
            }
        }
    }
}
