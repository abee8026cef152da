/*
 * Converts Rhino geometry into shapes Revit can take, and writes single Rhino objects to temporary
 * .3dm files. GetGeometryBrep turns extrusions, surfaces and convertible instance references into
 * Breps, and returns null for meshes, SubDs and other types. Meshes become Revit geometry through
 * a tessellated shape builder, and lines, arcs, polylines and NURBS curves become Revit curves,
 * with points scaled through ConvertPointToRevitXYZ. Line conversion and the mesh material lookup
 * read the shared Revit document in _doc, while saving copies tolerances from the shared Rhino
 * model in _model.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.View.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brep = Rhino.Geometry.Brep;
using Document = Autodesk.Revit.DB.Document;
using Line = Autodesk.Revit.DB.Line;
using RhinoList = Rhino.Collections.RhinoList;
using Surface = Rhino.Geometry.Surface;
using Rhino.Geometry.Intersect;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;

public partial class RhinoToRevitConverter {
    /// <summary>
    /// Callers must handle null, which comes back for meshes, SubDs, unknown types and references
    /// without a Brep form. Extrusion derives from Surface in RhinoCommon, so the Extrusion case
    /// has to come before the Surface case, or the compiler rejects the Extrusion case as already
    /// handled.
    /// </summary>
    public Brep GetGeometryBrep(GeometryBase geometry) {
        switch (geometry) {
            case Rhino.Geometry.Mesh rhinoMesh:
                return null;
            case InstanceReferenceGeometry instanceRef:
                // Only references that report a Brep form are converted, and the original geometry
                // is passed to the conversion.
                if (instanceRef.HasBrepForm) {
                    var brep = Brep.TryConvertBrep (geometry);
                    return brep;
                }
                return null;
            case Rhino.Geometry.Extrusion extrusion:
                var brep1 =  extrusion.ToBrep ();
                return brep1;
            case SubD subD:
                return null;
            case Brep rBrep:
                return rBrep;
            case Surface sur:
                var brep2 = sur.ToBrep ();
                return brep2;
            default:
                return null;
        }
    }
    /// <summary>
    /// Each mesh vertex is passed with factor 1.0, so the mesh must already be in the Revit
    /// document's units. Triangles and quads each become one face of a single connected face set.
    /// </summary>
    List<GeometryObject> ConvertMeshToRevitMesh (Rhino.Geometry.Mesh rhinoMesh, TessellatedShapeBuilderTarget target) {
        var tessellatedShapeBuilder = new TessellatedShapeBuilder ();
        var xyzList = new List<XYZ> ();
        
        
        // The argument marks the face set as meant to enclose a solid.
        tessellatedShapeBuilder.OpenConnectedFaceSet (true);
        // Every face gets the material of the wall category, so the mesh's own colours are not
        // carried over. When the walls category has no material set, faces get no material.
        var materialId =((Autodesk.Revit.DB.Element)Category.GetCategory (_doc, BuiltInCategory.OST_Walls).Material)?.Id ?? ElementId.InvalidElementId;
        foreach (var meshFace in rhinoMesh.Faces) {
                
            if (meshFace.IsTriangle) {
                var xyzTriangle = new List<XYZ> () {
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.A], 1.0),
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.B], 1.0),
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.C], 1.0)
                    };
           
                // The list is shared across faces and is emptied right after AddFace. Without the
                // Clear, a second triangle would reach the builder with six points.
                xyzList.AddRange (xyzTriangle);
                tessellatedShapeBuilder.AddFace (new TessellatedFace (xyzList, materialId));
                xyzList.Clear ();
                
            }
            else if (meshFace.IsQuad) {
                // A quad keeps its four corners as one face instead of being split into two
                // triangles.
                var xyzQuad = new List<XYZ> () {
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.A], 1.0),
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.B], 1.0),
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.C], 1.0),
                    ConvertPointToRevitXYZ (rhinoMesh.Vertices [meshFace.D], 1.0)
                    };
                xyzList.AddRange (xyzQuad);
                tessellatedShapeBuilder.AddFace (new TessellatedFace (xyzList, materialId));
                xyzList.Clear ();
            }
        }
        
        tessellatedShapeBuilder.CloseConnectedFaceSet ();
        // Target and fallback must be set before Build. The Mesh fallback lets the build still
        // return mesh geometry when the requested target, such as a closed solid, cannot be
        // formed.
        tessellatedShapeBuilder.Target = target; // Устанавливаем целевое значение 
        tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh; // Устанавливаем возврат 
        tessellatedShapeBuilder.Build ();
        
        var tessellatedShapeResult = tessellatedShapeBuilder.GetBuildResult ();
        var geometricObject = tessellatedShapeResult.GetGeometricalObjects ();
        return (List<GeometryObject>)geometricObject;
    }
    /// <summary>
    /// Конвертация из проекта в проект должны быть одинаковые единицы измерения
    /// </summary>
    XYZ ConvertPointToRevitXYZ (Point3d point, double factor) {
       // Each coordinate is multiplied by the same factor. For example, (1000, 0, 500) with factor
       // 0.001 becomes (1, 0, 0.5).
       var xyz = new  XYZ (point.X*factor, point.Y*factor, point.Z*factor);
       return  xyz; 
    }
    /// <summary>
    /// The tests run in order: linear, then arc, then polyline. A straight curve therefore becomes
    /// one Line even if it is also a polyline. A curve matching none of the tests comes back as
    /// null, as does a line shorter than Revit's tolerance.
    /// </summary>
    Autodesk.Revit.DB.Curve ConvertCurveToRevitCurve (Rhino.Geometry.Curve rhinoCurve, double factor) {
        Autodesk.Revit.DB.Curve revitCurve = null;

        if (rhinoCurve.IsLinear ()) {
            // Only the end points are kept, so a linear curve with interior points becomes a
            // single two-point line.
            var rLine = new Rhino.Geometry.Line (rhinoCurve.PointAtStart, rhinoCurve.PointAtEnd);
            var lineRevit = ConvertLineToRevitLine (rLine, factor );
            revitCurve = lineRevit;
        }

        else if (rhinoCurve.IsArc ()) {
            rhinoCurve.TryGetArc (out Rhino.Geometry.Arc rhinoArc);
            revitCurve = ConvertArcToRevitArc (rhinoArc, factor);
        }

        else if (rhinoCurve.IsPolyline ()) {
            rhinoCurve.TryGetPolyline (out Polyline polyline);
            ConvertPolylineToRevitPolyline (polyline, factor);
        }

        return revitCurve;
    }
    /// <summary>
    /// Every control point is scaled by factor, and its weight is recorded alongside it. Revit's
    /// NurbSpline.CreateCurve then builds the spline from these points and weights.
    /// </summary>
    Autodesk.Revit.DB.Curve ConvertRhinoCurveToRevitCurve (NurbsCurve curve, double factor) {
        // Получение основных характеристик кривой
        var degree = curve.Degree; // Степень кривой
        var knots = curve.Knots.ToList (); // Список узлов
        
        // Преобразование контрольных точек
        var pointsList = new List<XYZ> ();
        var weightsList = new List<double> ();
        foreach (var controlPoint in curve.Points) {
            // The weight and the point are appended in the same step, so index i in both lists
            // refers to the same control point.
            weightsList.Add (controlPoint.Weight);
            pointsList.Add (new XYZ (controlPoint.X * factor, controlPoint.Y * factor, controlPoint.Z * factor));
        }

        // Создание NURBS кривой в Revit
        return NurbSpline.CreateCurve (pointsList, weightsList);
    }
    Line ConvertLineToRevitLine (Rhino.Geometry.Line line, double factor) {
        var startPoint = ConvertPointToRevitXYZ (line.From, factor);
        var endPoint = ConvertPointToRevitXYZ (line.To, factor);
        var distance = startPoint.DistanceTo (endPoint);
        // Revit does not accept lines at or below the application's short curve tolerance, so null
        // is returned instead. For example, a distance of 0.001 against a larger tolerance gives
        // null, and callers must check for it.
        if (_doc.Application.ShortCurveTolerance >= distance)
            return null;
        return Line.CreateBound (startPoint, endPoint);
    }
    Autodesk.Revit.DB.Arc ConvertArcToRevitArc (Rhino.Geometry.Arc arc, double factor) {
        var center = ConvertPointToRevitXYZ (arc.Center, factor);
        var startPoint = ConvertPointToRevitXYZ (arc.StartPoint, factor);
        var endPoint = ConvertPointToRevitXYZ (arc.EndPoint, factor);

        var radius = arc.Radius;
        var startAngle = arc.StartAngle;
        var endAngle = arc.EndAngle;
        // The arc is rebuilt from its start, end and midpoint, which fixes both its size and the
        // side it bulges toward.
        return Autodesk.Revit.DB.Arc.Create (startPoint, endPoint, ConvertPointToRevitXYZ (arc.MidPoint, factor));
    }
    List<Autodesk.Revit.DB.Curve> ConvertPolylineToRevitPolyline (Polyline polyline, double factor) {
        var pointsList = new List<XYZ> ();

        // Points are scaled in order, so the order of segments follows the Rhino polyline.
        foreach (var point in polyline) {
            var p = ConvertPointToRevitXYZ (point, factor);
            pointsList.Add (p);
        }

        // Создание PolyLine в Revit
        var l = PolyLine.Create (pointsList);
        var res = PolyLineToListOfCurves (l); // Преобразуем в IEnumerable<Curve>
        return res;
    }
    List<Autodesk.Revit.DB.Curve> PolyLineToListOfCurves (PolyLine polyline) {
        // Получаем список координат из полилинии
        var coordinates = polyline.GetCoordinates();
        var curveList = new List<Autodesk.Revit.DB.Curve>();

        // Проходим по всем парам точек и создаем линии между ними
        for (int i = 0; i < coordinates.Count - 1; i++) {
            var line = Line.CreateBound(coordinates[i], coordinates[i + 1]);
            curveList.Add(line);
        }

        return curveList; // Возвращаем список кривых
    }    
    /// <summary>
    /// Writes the object to a new randomly named .3dm file in the temp folder and returns its path.
    /// Units come from the argument, and tolerances come from _model.
    /// </summary>
    string SaveOneRhinoGeometry (GeometryBase geometry, File3dmObject obj, Rhino.UnitSystem unit) {
        string file3DM = string.Empty;
        file3DM = System.IO.Path.GetTempPath () + System.IO.Path.GetRandomFileName () + ".3dm";
        File3dm m = new File3dm ();
       
        m.Settings.ModelUnitSystem = unit;
        m.Settings.ModelAbsoluteTolerance = _model.Settings.ModelAbsoluteTolerance;
        m.Settings.ModelAngleToleranceRadians = _model.Settings.ModelAngleToleranceRadians;
        var opt = new File3dmWriteOptions ();
        opt.EnableRenderMeshes (ObjectType.SubD, true);
        opt.EnableAnalysisMeshes (ObjectType.SubD, true);
        opt.SaveAnalysisMeshes = true;
        opt.SaveRenderMeshes = true;
        opt.SaveUserData = true;
    
        switch (geometry) {
            case Brep brep:
                m.Objects.AddBrep (brep);
                break;
            case Rhino.Geometry.Extrusion extrusion:
                m.Objects.AddExtrusion (extrusion);
                break;
            case Surface surface:
                m.Objects.AddSurface (surface);
                break;
            case SubD subD:
                break;
            case Rhino.Geometry.Mesh rhinoMesh:
                m.Objects.AddMesh (rhinoMesh);
                break;
            default:
                // Types not matched above are added as the whole File3dmObject, so its attributes
                // go into the file along with it.
                m.Objects.Add (obj);
                break;
        }
        // The second argument writes the file in Rhino 7 format.
        m.Write (file3DM, 7);
        return file3DM;
    }
}
