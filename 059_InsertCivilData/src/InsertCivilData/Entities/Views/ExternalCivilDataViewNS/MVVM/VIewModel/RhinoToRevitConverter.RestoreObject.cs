/*
 * Rebuilds the Revit geometry of one linked RhinoObject record from a .3dm file. It reads the
 * Rhino model or reuses one already given, clears the record's shape, rotation and geometry lists,
 * then walks the visible curve and surface objects and turns each into Revit DirectShape elements
 * of the generic model category. Points and curves are converted by the class's helpers, and block
 * instances are expanded from their definitions and merged into one shape. Other geometry falls
 * back from native solid building to Revit's 3DM import and the ShapeImporter service. Element
 * creation, Import and Delete change the document, so Revit needs a transaction open around the
 * call.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElementId = Autodesk.Revit.DB.ElementId;
using File = System.IO.File;
using Guid = System.Guid;
using IOPath = System.IO.Path;
using LineCurve = Rhino.Geometry.LineCurve;
using Parameter = Autodesk.Revit.DB.Parameter;
using PolylineCurve = Rhino.Geometry.PolylineCurve;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoObject = InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.RhinoObject;
using ShapeGeom = RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel.ShapeGeom;
using Edge = Autodesk.Revit.DB.Edge;
using Point = Rhino.Geometry.Point;
using Curve = Rhino.Geometry.Curve;
using Extrusion = Rhino.Geometry.Extrusion;
using Surface = Rhino.Geometry.Surface;
using Mesh = Rhino.Geometry.Mesh;
using UnitSystem = Rhino.UnitSystem;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
public partial class RhinoToRevitConverter
{
    #region RhinoToRevit

    /// <summary>
    /// Mutates and returns the same rhinoObject instance. inputModel lets a caller that has already
    /// read the file skip a second File3dm.Read. IsShared decides whether shared coordinates are
    /// applied at the end. level is stored on the record and written to the schedule level
    /// parameter of merged block shapes.
    /// </summary>
    public RhinoObject RestoreRhinoObjectToRevit(string rhinoFilePath, Level level, RhinoObject rhinoObject,
        bool IsShared, File3dm inputModel = null)
    {
        // A missing file ends the call after a warning dialog, with the record untouched, so its
        // old shapes and ids stay as they were.
        if (!File.Exists(rhinoFilePath))
        {
            TaskDialog td = new("Внимание!");
            td.MainInstruction = "Файл " + rhinoFilePath + " не найден!";
            td.MainContent = "Такое может случиться после переноса проекта на другой компьютер.";
            td.Show();
            return rhinoObject;
        }
        else
        {
            File3dm model = null;
            // A caller-supplied model takes priority. Otherwise the file is read here.
            // File3dm.Read returns null for a file it cannot parse, and the next line then throws.
            if (inputModel == null)
            {
                model = File3dm.Read(rhinoFilePath);
            }
            else
            {
                model = inputModel;
            }


            // modelUnitsSys is read from the file but not used below. Scaling is driven only by
            // the unit name stored on the record.
            UnitSystem modelUnitsSys = model.Settings.ModelUnitSystem;
            _model = model;
            _model = model;
            // loacalUnitSystem is the unit passed to the export helpers (ExportGeometry,
            // ExportGeometryToBrep, SaveOneRhinoGeometry). Factor is the scale passed to every
            // conversion helper and to Brep.Scale.
            UnitSystem loacalUnitSystem;
            string unitSys = rhinoObject.UnitSystem;
            // Each stored unit name sets its own Factor and export unit. Only the "Centimeters"
            // case also sets PointFactor, so for every other name PointFactor keeps whatever value
            // it had before. An unknown name or null falls to the default: Factor 1.0 and feet.
            switch (unitSys)
            {
                case "Meters":
                    Factor = METER_TO_FEET;
                    loacalUnitSystem = UnitSystem.Meters;
                    break;
                case "Centimeters":
                    Factor = 0.0032808399;
                    PointFactor = 0.0032808399;
                    loacalUnitSystem = UnitSystem.Millimeters;
                    break;
                case "Millimeters":
                    Factor = METER_TO_FEET;
                    loacalUnitSystem = UnitSystem.Kilometers;
                    break;
                case "Micrometers":
                    Factor = 0.32808399;
                    loacalUnitSystem = UnitSystem.Decimeters;
                    break;
                case "Decimeters":
                    Factor = 0.032808399;
                    loacalUnitSystem = UnitSystem.Centimeters;
                    break;
                case "Inches":
                    loacalUnitSystem = UnitSystem.Feet;
                    Factor = 1.0;
                    break;
                case "Feets":
                    loacalUnitSystem = UnitSystem.Inches;
                    Factor = 0.0833333333;
                    break;
                case "Miles":
                    loacalUnitSystem = UnitSystem.Miles;
                    Factor = 5280.0;
                    break;
                default:
                    Factor = 1.0;
                    loacalUnitSystem = UnitSystem.Feet;
                    break;
            }


            // Checked before any reset. If the file holds only hatches, or no objects at all, the
            // warning is shown and the record is returned with its previous contents intact.
            if (model.Objects.Where(sp => sp.Geometry.ObjectType != ObjectType.Hatch).Count() == 0)
            {
                TaskDialog td = new("Внимание!");
                td.MainInstruction = "Не может быть обработан файл " + rhinoFilePath;
                td.MainContent = "Такое может случиться после переноса проекта на другой компьютер.";
                td.Show();
                return rhinoObject;
            }

            // The lists are cleared rather than replaced, so any other holder of the same list
            // instances sees them emptied. Null lists are skipped here and created later inside
            // the loop.
            rhinoObject.GeomObjects?.Clear();
            rhinoObject.Shapes?.Clear();
            rhinoObject.RotationsX?.Clear();
            rhinoObject.RotationsY?.Clear();
            rhinoObject.RotationsZ?.Clear();
            // Topography status and layer id are reset so values from an earlier restore do not
            // survive. LayerId is then set again for each processed object.
            rhinoObject.CanCreateTopography = CheckTopography.Unknown;
            rhinoObject.LayerId = Guid.Empty;
            rhinoObject.Doc = _doc;
    
            // Prunes RhinoIds down to ids still present in the file. For example, with stored ids
            // {A, B} and a file containing only B, A is dropped and B remains.
            var allIdsFromModel = model.Objects.Select(x => x.Id).ToList();
            var idsForDelete = new List<Guid>();
            foreach (var id in rhinoObject.RhinoIds)
            {
                bool b = allIdsFromModel.Contains(id);
                if (!b)
                    idsForDelete.Add(id);
            }

            rhinoObject.RhinoIds.RemoveAll(id => idsForDelete.Contains(id));

            // These accumulators collect one entry per Revit element created for the current
            // object. They are re-created at the top of each iteration and copied into the record
            // at its end.
            List<double> XAngle = [];
            List<double> YAngle = [];
            List<double> ZAngle = [];
            List<ElementId> partIds = [];
            List<ShapeGeom> shape = [];
            // The rotations are declared outside the loop and are only assigned in the
            // block-definition branch. Any later object keeps the angles computed for the last
            // block instance before it, or 0 if there was none.
            double xRotation = 0;
            double yRotation = 0;
            double zRotation = 0;

            // Only objects whose ObjectType is Curve or Surface enter the loop. Any exception
            // inside one object's handling jumps to the catch at the end, which skips the rest of
            // that object but keeps whatever was already written to the record.
            foreach (var obj in model.Objects.Where(sp => sp.Geometry.ObjectType is ObjectType.Curve or ObjectType.Surface))
                try
                {
                    if (!obj.Attributes.Visible) continue;
                    // FindIndex returning null makes the comparison false as well, so objects on
                    // an unresolvable layer are skipped like objects on hidden layers.
                    if (model.AllLayers.FindIndex(obj.Attributes.LayerIndex)?.IsVisible != true) continue;

                    List<Rhino.Geometry.GeometryBase> geos = [];

                    XAngle = new List<double>();
                    YAngle = [];
                    ZAngle = [];
                    partIds = [];
                    shape = [];
                    string name = string.Empty;
                    string category = string.Empty;
                    string layer = string.Empty;
                    Guid idWhithTransform = Guid.Empty;

                    GeometryBase? conObj = obj.Geometry;
                    name = obj.Name;
                    // The layer is looked up by position in the layer list using LayerIndex, and
                    // LayerId is overwritten per object, so the record ends up with the layer of
                    // the last object processed.
                    layer = model.AllLayers.ToList()[obj.Attributes.LayerIndex].Name;
                    rhinoObject.LayerId = model.AllLayers.ToList()[obj.Attributes.LayerIndex].Id;
                    // Sets a default display category from the geometry type. Extrusion is tested
                    // before Surface because RhinoCommon's Extrusion derives from Surface. Later
                    // branches overwrite the category for points and curves.
                    switch (conObj)
                    {
                        case Point:
                            category = "Конструкционные рамы";
                            break;
                        case PointCloud:
                            category = "Общая модель";
                            break;
                        case Curve:
                            category = "Линии";
                            break;
                        case Brep:
                            category = "Данные топографии";
                            break;
                        case Extrusion:
                            category = "Обобщенные модели";
                            break;
                        case Surface:
                            category = "Общая модель";
                            break;
                        case SubD:
                            category = "Топография зон";
                            break;
                        case Mesh:
                            category = "Общая модель";
                            break;
                        default:
                            category = string.Empty;
                            break;
                    }


                    // Searches every instance definition for one whose member list holds this
                    // object's id. FirstOrDefault on Guid gives Guid.Empty when absent, so the
                    // loop stops at the first definition that contains it.
                    if (model.AllInstanceDefinitions.Count > 0)
                    {
                        foreach (var insDef in model.AllInstanceDefinitions)
                        {
                            var ids = insDef.GetObjectIds();
                            ICollection<Guid> insDefIds = [.. ids];
                            idWhithTransform = insDefIds.Where(i => i == obj.Id).FirstOrDefault();

                            if (idWhithTransform != Guid.Empty) break;
                        }


                        // For a block instance, the referenced definition's id is used when the
                        // object is not itself a definition member. The definition id string is
                        // the key checked in the document's DirectShapeLibrary.
                        if (conObj is InstanceReferenceGeometry instRef)
                        {
                            category = "Общая модель";
                            Rhino.Geometry.InstanceDefinitionGeometry insDef = model.AllInstanceDefinitions.FindId(instRef.ParentIdefId);
                            string instRefDefinitionIdUuid = insDef.Id.ToString();
                            if (idWhithTransform == Guid.Empty)
                                idWhithTransform = insDef.Id;
                            DirectShapeLibrary directShapeLibrary = DirectShapeLibrary.GetDirectShapeLibrary(_doc);


                            // Geometry is expanded only when the definition is not registered in
                            // the DirectShapeLibrary. Otherwise geos stays empty and the instance
                            // goes through the generic fallback chain further down.
                            if (!directShapeLibrary.Contains(instRefDefinitionIdUuid))
                            {

                                var ids = insDef.GetObjectIds();
                                var objs = ids.Select(sp => model.Objects.FindId(sp)).OfType<File3dmObject>().ToList();
                                var defObj = objs.FirstOrDefault();



                                // Преобразование матрицы поворотов
                                Rhino.Geometry.Transform transform = instRef.Xform;
                                // Angles come from the instance transform matrix, each shifted by
                                // -π. For an identity transform, M21=0 and M22=1 give
                                // atan2(0,1)=0, so xRotation is -π. Likewise M20=0 gives yRotation
                                // -π, and M10=0 with M00=1 gives zRotation -π.
                                xRotation = Math.Atan2(-transform.M21, transform.M22) - Math.PI;
                                yRotation = Math.Asin(transform.M20) - Math.PI;
                                zRotation = Math.Atan2(transform.M10, transform.M00) - Math.PI;


                                // If the first definition member is an Extrusion or Mesh, only
                                // that one member replaces conObj, and it is transformed into
                                // place. Otherwise every member is transformed and collected in
                                // geos for per-member conversion below.
                                if (defObj is not null && (defObj.Geometry is Extrusion || defObj.Geometry is Mesh))
                                {
                                    conObj = defObj.Geometry;
                                    conObj.Transform(transform);
                                }
                                else
                                {

                                    if (objs.Count > 0)
                                    {
                                        var transGeos = objs.Select(sp => sp.Geometry).ToList();
                                        foreach (var gem in transGeos)
                                        {
                                            gem.Transform(transform);
                                            geos.Add(gem);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // These fields are rewritten for every object on the same record, so with
                    // several objects the record carries the name, category and flags of the last
                    // one.
                    rhinoObject.LevelCorrection = 0;
                    rhinoObject.Name = !string.IsNullOrEmpty(name) ? name : string.Empty;
                    rhinoObject.FileName = IOPath.GetFileName(rhinoFilePath);
                    rhinoObject.Layer = layer;
                    rhinoObject.FilePath = rhinoFilePath;
                    rhinoObject.IsEnabled = true;
                    rhinoObject.IsRestored = false;
                    rhinoObject.Category = category;

                    if (rhinoObject.Shapes is null) rhinoObject.Shapes = new List<ElementId>();

                    if (rhinoObject.GeomObjects is null) rhinoObject.GeomObjects = [];

                    // Each processed object's id is added once. Later this list is paired by
                    // position with Shapes when element ids are tagged.
                    if (!rhinoObject.RhinoIds.Contains(obj.Id))
                        rhinoObject.RhinoIds.Add(obj.Id);

                    // DefinitionId is set only for block members or instances. Otherwise it keeps
                    // the value from an earlier object or an earlier restore.
                    if (idWhithTransform != Guid.Empty)
                    {
                        rhinoObject.DefinitionId = idWhithTransform;
                    }

                    // A material index of -1 means no material, so the layer color is used
                    // instead. Source values not listed here leave RhinoDisplayColor unchanged.
                    switch (obj.Attributes.ColorSource)
                    {
                        case ObjectColorSource.ColorFromLayer:
                            rhinoObject.RhinoDisplayColor = model.AllLayers.FindIndex(obj.Attributes.LayerIndex).Color;
                            break;
                        case ObjectColorSource.ColorFromMaterial:
                            {
                                if (obj.Attributes.MaterialIndex != -1)
                                    rhinoObject.RhinoDisplayColor = model.AllMaterials.FindIndex(obj.Attributes.MaterialIndex).PreviewColor;
                                else
                                    rhinoObject.RhinoDisplayColor = model.AllLayers.FindIndex(obj.Attributes.LayerIndex).Color;
                                break;
                            }
                        case ObjectColorSource.ColorFromObject:
                            rhinoObject.RhinoDisplayColor = obj.Attributes.ObjectColor;
                            break;
                        case ObjectColorSource.ColorFromParent:
                            rhinoObject.RhinoDisplayColor = obj.Attributes.ObjectColor;
                            break;
                    }

                    // The line color always comes from the object's layer, whatever its color
                    // source is.
                    rhinoObject.LinesColor = model.AllLayers.FindIndex(obj.Attributes.LayerIndex).Color;
                    if (model.AllLinetypes.FindIndex(obj.Attributes.LinetypeIndex) != null)
                    {
                        _ = model.AllLinetypes.FindIndex(obj.Attributes.LinetypeIndex).Name;
                    }

                    // Lists skipped by the earlier null-safe Clear calls are created here so the
                    // Add calls below cannot hit null.
                    if (rhinoObject.RotationsX is null) rhinoObject.RotationsX = new List<double>();
                    if (rhinoObject.RotationsY is null) rhinoObject.RotationsY = new List<double>();
                    if (rhinoObject.RotationsZ is null) rhinoObject.RotationsZ = new List<double>();
                    if (rhinoObject.GeomObjects is null) rhinoObject.GeomObjects = new List<ShapeGeom>();
                    if (rhinoObject.Shapes is null) rhinoObject.Shapes = new List<ElementId>();
                    // A point becomes a single-point DirectShape. Its id and angles go into the
                    // per-object accumulators, which are merged into the record after the
                    // branches.
                    switch (conObj)
                    {
                        case Point:
                            {
                                Point revitPoint1 = (Point)conObj;
                                Autodesk.Revit.DB.Point revitPoint =
                                    Autodesk.Revit.DB.Point.Create(ConvertPointToRevitXYZ(revitPoint1.Location, Factor));
                                   
                                var geomOb = new List<GeometryObject>();
                                ShapeGeom vshape = new();
                                geomOb.Add(revitPoint);
                                // DirectShape.CreateElement adds the element to the document
                                // immediately, before SetShape assigns its geometry.
                                DirectShape l =
                                    DirectShape.CreateElement(_doc,
                                        new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));
                                l.SetShape(geomOb);
                                rhinoObject.Category = "Конструкционные рамы";
                                rhinoObject.IsPoint = true;

                                vshape.ShapeId = l.Id;
                                vshape.GeometryObjects = geomOb;

                                partIds.Add(l.Id);
                                // Regenerate makes the new element's geometry current in the
                                // document before further queries.
                                _doc.Regenerate();
                                XAngle.Add(xRotation);
                                YAngle.Add(yRotation);
                                ZAngle.Add(zRotation);
                                shape.Add(vshape);
                                rhinoObject.Level = level;
                                break;
                            }
                        default:
                            rhinoObject.IsPoint = false;
                            break;
                    }

                    // A curve becomes one DirectShape. Unlike the point branch, it adds its id and
                    // rotations straight to the record and leaves XAngle/YAngle/ZAngle empty, so
                    // the merge step later appends no second set of angles.
                    switch (conObj)
                    {
                        case Curve:

                            {
                                Curve rhinoCurve = (Curve)conObj;
                                rhinoObject.Category = "Линии";
                                Autodesk.Revit.DB.Curve? revitCurve = null;
                                List<Autodesk.Revit.DB.Curve>? revitPoly = null;
                                var geomOb = new List<GeometryObject>();
                                ShapeGeom vshape = new();

                                // The order of the tests decides the conversion path. A straight
                                // LineCurve gets one Revit line, and an open non-circular arc gets
                                // one Revit arc. A PolylineCurve, even a straight two-point one,
                                // gets polyline segments. A closed NURBS curve goes through
                                // ToEdgeCurveClosed, and everything else, PolyCurves included, is
                                // converted to NURBS and split by ToEdgeCurveMany.
                                if (rhinoCurve.IsLinear() && rhinoCurve is not PolylineCurve
                                                          && rhinoCurve is not PolyCurve
                                                          && rhinoCurve is not NurbsCurve)
                                {
                                    // Casts assume that a linear curve passing the exclusions is a
                                    // LineCurve and that an arc-shaped one is an ArcCurve. Any
                                    // other concrete type throws here and is caught by the
                                    // per-object catch.
                                    LineCurve rhinoLine = (LineCurve)conObj;
                                    Autodesk.Revit.DB.Line revitLine = ConvertLineToRevitLine(rhinoLine.Line, Factor);
                                    revitCurve = revitLine;
                                }
                                else if (rhinoCurve.IsArc() && !rhinoCurve.IsClosed && !rhinoCurve.IsCircle())
                                {
                                    Rhino.Geometry.Arc rhinArc = ((ArcCurve)conObj).Arc;
                                    Autodesk.Revit.DB.Curve revitArc = ConvertArcToRevitArc(rhinArc, Factor);
                                    revitCurve = revitArc;
                                }
                                else if (rhinoCurve is PolylineCurve)
                                {
                                    Polyline rhinoPolyline = ((PolylineCurve)conObj).ToPolyline();
                                    revitPoly = ConvertPolylineToRevitPolyline(rhinoPolyline, Factor);
                                }
                                else if (rhinoCurve is NurbsCurve && rhinoCurve.IsClosed)
                                {
                                    NurbsCurve rhinoPolyline = (NurbsCurve)conObj;
                                    IList<Autodesk.Revit.DB.Curve> revitPolyline = ToEdgeCurveClosed(rhinoPolyline, Factor);
                                    geomOb.AddRange(revitPolyline);
                                }
                                else
                                {
                                    var revitPolyline = ToEdgeCurveMany(rhinoCurve.ToNurbsCurve(), Factor);
                                    geomOb.AddRange(revitPolyline);
                                }


                                DirectShape directShape =
                                    DirectShape.CreateElement(_doc,
                                        new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));

                                // Single-curve and polyline results are added after the helper
                                // results. Only one of the three sources is filled for a given
                                // curve.
                                if (revitCurve != null)
                                {
                                    geomOb.Add(revitCurve);
                                }

                                if (revitPoly != null)
                                {
                                    geomOb.AddRange(revitPoly);
                                }

                                directShape.SetShape(geomOb);
                                _doc.Regenerate();
                                vshape.ShapeId = directShape.Id;
                                vshape.GeometryObjects = geomOb;
                                partIds.Add(directShape.Id);
                                _doc.Regenerate();
                                shape.Add(vshape);


                                rhinoObject.Level = level;

                                // The curve's element id goes into both partIds and Shapes. The
                                // merge step skips ids already in Shapes, so it is not stored
                                // twice.
                                rhinoObject.Shapes.Add(directShape.Id);
                                rhinoObject.RotationsX.Add(xRotation);
                                rhinoObject.RotationsY.Add(yRotation);
                                rhinoObject.RotationsZ.Add(zRotation);
                                break;
                            }
                    }

                    // Block members collected in geos are converted one by one into geometry lists
                    // and then combined into one DirectShape. Members that are neither curves nor
                    // Brep, Extrusion or Mesh are ignored.
                    if (conObj is InstanceReferenceGeometry && geos.Count > 0)
                    {

                        foreach (GeometryBase g in geos)

                            switch (g)
                            {
                                case Curve:

                                    {
                                        Curve rhinoCurve = (Curve)g;
                                        ShapeGeom vshape = new();

                                        Autodesk.Revit.DB.Curve? revitCurve = null;
                                        List<Autodesk.Revit.DB.Curve>? revitPoly = null;
                                        var geomOb = new List<GeometryObject>();
                                        // Block member curves use the same order of tests as the
                                        // curve branch, but without the arc and closed-NURBS
                                        // cases, so arcs and closed curves go through
                                        // ToEdgeCurveMany. No element is created per member, since
                                        // the geometry only feeds the combined shape.
                                        if (rhinoCurve.IsLinear() && rhinoCurve is not PolylineCurve
                                                                  && rhinoCurve is not PolyCurve
                                                                  && rhinoCurve is not NurbsCurve)
                                        {
                                            LineCurve rhinoLine = (LineCurve)rhinoCurve;
                                            Autodesk.Revit.DB.Line revitLine = ConvertLineToRevitLine(rhinoLine.Line, Factor);
                                            revitCurve = revitLine;
                                        }
                                        else if (rhinoCurve is PolylineCurve)
                                        {
                                            Polyline rhinoPolyline = ((PolylineCurve)rhinoCurve).ToPolyline();
                                            revitPoly = ConvertPolylineToRevitPolyline(rhinoPolyline, Factor);
                                        }
                                        else
                                        {
                                            var revitPolyline = ToEdgeCurveMany(rhinoCurve.ToNurbsCurve(), Factor);
                                            geomOb.AddRange(revitPolyline);
                                        }


                                        if (revitCurve != null) geomOb.Add(revitCurve);
                                        if (revitPoly != null) geomOb.AddRange(revitPoly);
                                        try
                                        {
                                            vshape.GeometryObjects = geomOb;
                                            shape.Add(vshape);
                                        }
                                        catch (Exception e)
                                        {
                                            string m = e.Message;
                                        }
                                        finally
                                        {
                                        }

                                        break;
                                    }
                                // Solid-like members are written to a temporary file in the export
                                // unit and converted by the ShapeImporter service. When the
                                // service is unavailable or the export returns an empty path, the
                                // member is dropped silently.
                                case Brep or Extrusion or Mesh:
                                    {
                                        string fileBrep = ExportGeometry(g, loacalUnitSystem);

                                        if (!string.IsNullOrEmpty(fileBrep))
                                        {
                                            if (ShapeImporter.IsServiceAvailable())
                                                using (ShapeImporter _shapeImporter = new())
                                                {
                                                    ShapeGeom vshape = new();
                                                    vshape.GeometryObjects = _shapeImporter.Convert(_doc, fileBrep).ToList();
                                                    shape.Add(vshape);
                                                }
                                        }

                                        break;
                                    }
                            }

                        //обьедининие геометрии блока в одну фигуру
                        try
                        {
                            // Combines all member geometry into one DirectShape. shape is then
                            // cleared and holds only this combined entry, so GeomObjects receives
                            // one entry per instance rather than one per member.
                            DirectShape directShape =
                                DirectShape.CreateElement(_doc,
                                    new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));
                            List<GeometryObject> totalGeometryObjectsList = [];
                            foreach (var vshapes in shape)
                            {
                                totalGeometryObjectsList.AddRange(vshapes.GeometryObjects);
                            }

                            directShape.SetShape(totalGeometryObjectsList);

                            _doc.Regenerate();
                            // The schedule level parameter is set only when the element exposes
                            // it. The record's Level is set as well.
                            Parameter paramLevel = directShape.get_Parameter(BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM);
                            if (paramLevel != null)
                                paramLevel.Set(level.Id);
                            ShapeGeom vshape = new();


                            vshape.ShapeId = directShape.Id;
                            vshape.GeometryObjects = totalGeometryObjectsList;

                            partIds.Add(directShape.Id);
                            _doc.Regenerate();
                            XAngle.Add(xRotation);
                            YAngle.Add(yRotation);
                            ZAngle.Add(zRotation);
                            shape.Clear();
                            shape.Add(vshape);
                            rhinoObject.Level = level;
                        }
                        catch (Exception e)
                        {
                            string m = e.Message;
                        }
                    }

                    // This path covers everything that is not a point, curve or block instance,
                    // and also block instances that yielded no member geometry, for example when
                    // their definition is already in the DirectShapeLibrary.
                    if (conObj is not Point and not Curve and not InstanceReferenceGeometry ||
                     (conObj is InstanceReferenceGeometry && geos.Count <= 0))
                    {
                        // Finds the 3D view that is the document's active view. If the active view
                        // is not 3D, viewNature is null and reading GenLevel throws, which ends
                        // this object in the per-object catch.
                        FilteredElementCollector collector = new(_doc);
                        List<Autodesk.Revit.DB.View> views =
                            collector.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList();
                        var viewNature = views.Where(sp =>
                                sp.ViewType == ViewType.ThreeD && sp.Document.ActiveView.Id == sp.Id)
                            .FirstOrDefault();
                        Level? viewLevel = viewNature.GenLevel;

                        List<GeometryObject> geometryObjects = [];
                        // Two exports are made. The first is tailored for reading back a Brep, and
                        // the second is a general file for ShapeImporter. Either path may be
                        // empty, and an empty path switches off the branches that depend on it.
                        string brepApproriteGeometryFilePath = ExportGeometryToBrep(conObj, loacalUnitSystem);
                        string rhinoBrepFilePath = ExportGeometry(conObj, loacalUnitSystem);
                        Brep? brep = null;


                        // Takes the first Brep from the exported file that is a closed solid, or
                        // any Brep when no general file exists to fall back to. Extrusions pass
                        // the filter but never match the Brep test.
                        if (!string.IsNullOrEmpty(brepApproriteGeometryFilePath))
                        {
                            var fileReader = File3dm.Read(brepApproriteGeometryFilePath);
                            foreach (var o in fileReader.Objects.Where(sp =>
                                         sp.Geometry is Brep or Extrusion))
                            {
                                if (o.Geometry is Brep brepCandidate && (brepCandidate.IsSolid ||
                                    string.IsNullOrEmpty(rhinoBrepFilePath)))
                                {
                                    brep = brepCandidate.DuplicateBrep();
                                    break;
                                }
                            }
                        }

                        if (brep != null)
                        {
                            // The Brep is scaled by Factor before it is handed to
                            // ToSolidBrepBuilder. With Factor 1.0 (the "Inches" and default cases)
                            // the scale leaves it unchanged.
                            if (brep.IsSolid || string.IsNullOrEmpty(rhinoBrepFilePath))
                                try
                                {
                                    var solidy = new List<Solid>();
                                    brep.Scale(Factor);
                                    Solid? revitSolid = ToSolidBrepBuilder(brep, Factor, ElementId.InvalidElementId, false);
                                    // When the native solid build fails, the object is saved alone
                                    // to a .3dm file and imported through Revit's own 3DM import
                                    // into the active 3D view. Its geometry is harvested and the
                                    // import element is deleted, so only the copied geometry
                                    // remains.
                                    if (revitSolid == null)
                                    {
                                        string exportedFile = SaveOneRhinoGeometry(conObj, obj, loacalUnitSystem);
                                        ImportOptions3DM importOptions3Dm = new();
                                        // The level offset is the target level's elevation minus
                                        // the view level's elevation, or minus 0 when the view has
                                        // none. For example, a level at 3.0 with a view level at
                                        // 1.0 gives 2.0, and with no view level it gives 3.0.
                                        double levelCorrection = level.Elevation -
                                                                  (viewLevel is not null ? viewLevel.Elevation : 0.0);
                                        rhinoObject.LevelCorrection = levelCorrection;
                                        Element revitImportElement = _doc.GetElement(_doc.Import(exportedFile,
                                            importOptions3Dm, viewNature));
                                        if (revitImportElement != null)
                                        {
                                            geometryObjects = Utilities.GetGeometryObjects(
                                                revitImportElement, true);
                                            revitImportElement.Pinned = false;
                                            _doc.Delete(revitImportElement.Id);
                                        }

                                        // If Revit's import produced nothing, ShapeImporter on the
                                        // general export is tried as a last resort in this branch.
                                        if (geometryObjects?.Any() != true)
                                        {
                                            if (!string.IsNullOrEmpty(rhinoBrepFilePath))
                                            {
                                                if (ShapeImporter.IsServiceAvailable())
                                                    using (ShapeImporter shImp = new())
                                                    {
                                                        geometryObjects =
                                                            shImp.Convert(_doc, rhinoBrepFilePath).ToList();
                                                    }
                                            }
                                        }
                                    }

                                    else
                                    {
                                        geometryObjects.Add(revitSolid);
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any exception while building or importing the solid falls
                                    // back to ShapeImporter. If that cannot run, geometryObjects
                                    // stays as it was and the final import fallback below takes
                                    // over.
                                    if (!string.IsNullOrEmpty(rhinoBrepFilePath))
                                    {
                                        if (ShapeImporter.IsServiceAvailable())
                                            using (ShapeImporter shImp = new())
                                            {
                                                geometryObjects = shImp.Convert(_doc, rhinoBrepFilePath).ToList();
                                            }
                                    }
                                }
                            else
                            {
                                // A non-solid Brep with a general export available goes straight
                                // to ShapeImporter instead of the native solid builder.
                                if (!string.IsNullOrEmpty(rhinoBrepFilePath))
                                {
                                    if (ShapeImporter.IsServiceAvailable())
                                        using (ShapeImporter shImp = new())
                                        {
                                            geometryObjects = shImp.Convert(_doc, rhinoBrepFilePath).ToList();
                                        }
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(rhinoBrepFilePath))
                        {
                            if (ShapeImporter.IsServiceAvailable())
                                using (ShapeImporter shImp = new())
                                {
                                    geometryObjects = shImp.Convert(_doc, rhinoBrepFilePath).ToList();
                                }
                        }

                        // Final fallback when every earlier route produced nothing: Revit's 3DM
                        // import again. Solids with a positive surface area are turned into meshes
                        // by SolidToMesh, keeping the solid when that returns null, and all other
                        // imported objects are kept as they are.
                        if (geometryObjects?.Any() != true)
                        {
                            string exportedFile = SaveOneRhinoGeometry(conObj, obj, loacalUnitSystem);
                            ImportOptions3DM importOptions3Dm = new();
                            double levelCorrection = level.Elevation -
                                                      (viewLevel is not null ? viewLevel.Elevation : 0.0);
                            rhinoObject.LevelCorrection = levelCorrection;
                            Element revitImportElement =
                                _doc.GetElement(_doc.Import(exportedFile, importOptions3Dm, viewNature));
                            if (revitImportElement != null)
                            {
                                List<GeometryObject> importedObjects = Utilities.GetGeometryObjects(revitImportElement, true);
                                revitImportElement.Pinned = false;
                                _doc.Delete(revitImportElement.Id);

                                foreach (GeometryObject o in importedObjects)
                                {
                                    if (o is Solid solid && solid.SurfaceArea > 0)
                                    {
                                        Autodesk.Revit.DB.Mesh? mesh = Utilities.SolidToMesh(solid);
                                        if (mesh != null)
                                        {
                                            geometryObjects.Add(mesh);
                                        }
                                        else
                                        {
                                            geometryObjects.Add(o);
                                        }
                                    }
                                    else
                                    {
                                        geometryObjects.Add(o);
                                    }
                                }
                            }
                        }


                        // Replaces anything gathered so far for this object with a single
                        // DirectShape holding all the resulting geometry, together with one set of
                        // rotation angles.
                        if (geometryObjects != null && geometryObjects.Count > 0)
                        {
                            partIds.Clear();
                            XAngle.Clear();
                            YAngle.Clear();
                            ZAngle.Clear();
                            shape.Clear();

                            DirectShape directShape =
                                DirectShape.CreateElement(_doc,
                                    new ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel));
                            directShape.SetShape(geometryObjects);
                            ShapeGeom vshape = new();
                            vshape.ShapeId = directShape.Id;
                            vshape.GeometryObjects = geometryObjects;
                            partIds.Add(directShape.Id);
                            _doc.Regenerate();
                            XAngle.Add(xRotation);
                            YAngle.Add(yRotation);
                            ZAngle.Add(zRotation);
                            shape.Add(vshape);
                        }

                        // When no element could be created, a warning is shown for this file and
                        // the loop moves to the next object. The dialog can therefore appear once
                        // per failing object.
                        if (partIds == null || partIds.Count == 0)
                        {
                            TaskDialog td = new("Внимание!");
                            td.MainInstruction = "Пересохранен в несовместимой версии файл " + rhinoFilePath;
                            td.MainContent =
                                "Пожалуйста сохраните его в Rhino без всякой обработки ДО версии 7.18.23060.13190!";
                            td.Show();
                            continue;
                        }
                    }


                    // Element ids are added to Shapes only if not already present. Angles and
                    // geometry entries are appended as collected, so their counts follow the
                    // accumulators, not Shapes.
                    foreach (ElementId eid in partIds)
                    {
                        if (!rhinoObject.Shapes.Contains(eid)) rhinoObject.Shapes.Add(eid);
                    }

                    rhinoObject.RotationsX.AddRange(XAngle);
                    rhinoObject.RotationsY.AddRange(YAngle);
                    rhinoObject.RotationsZ.AddRange(ZAngle);

                    rhinoObject.GeomObjects.AddRange(shape);

                    // The record's unit name is written back unchanged, so the next restore picks
                    // the same Factor.
                    rhinoObject.Level = level;
                    rhinoObject.UnitSystem = unitSys;
                    rhinoObject.isApplytransForm = true;
                }
                catch (Exception e)
                {
                    _ = e.Message;
                }

            // The utilities take a list, so the single record is wrapped. Shared coordinates are
            // applied only when requested, and the level is always applied afterwards.
            var resultantrhinoObjects = new List<RhinoObject>();
            resultantrhinoObjects.Add(rhinoObject);
            if (IsShared)
            {
                Utilities.SetSharedCoords(resultantrhinoObjects);
            }

            Utilities.SetLevel(resultantrhinoObjects);
            // Each shape element is tagged with the Rhino id at the same index. This relies on
            // RhinoIds having an entry for every index of Shapes, and elements no longer in the
            // document are skipped.
            for (int index = 0; index < rhinoObject.Shapes.Count; index++)
            {
                ElementId Id = rhinoObject.Shapes[index];
                Element el = _doc.GetElement(Id);
                if (el != null)
                {
                    Utilities.StoreRhinoIdToElement(_doc, el.Id, rhinoObject.RhinoIds[index]);
                }
            }

            // The same instance passed in is returned, now holding the rebuilt shapes, angles and
            // geometry.
            return rhinoObject;
        }
    }

    #endregion RhinoToRevit
}
}
