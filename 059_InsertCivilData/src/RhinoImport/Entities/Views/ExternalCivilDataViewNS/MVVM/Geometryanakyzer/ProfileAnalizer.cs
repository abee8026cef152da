/*
 * Extracts the upward-facing triangles of a Revit Solid or Mesh and turns them into new geometry
 * or elements: a Revit Mesh, a topography surface, a Toposolid, a shaped Floor, or a DirectShape
 * that draws triangle edges. FindTopTriangles is the shared first step. For a Solid it converts
 * the geometry to a mesh and stores it in _mesh, and it keeps the triangles whose winding normal
 * points up past _topTolerance. GetToposolid and GetFloor pass those triangles to the
 * Geometry3Sharp helpers, which build a DMesh3, extract its boundary loops and collect interior
 * and boundary points. Both methods start their own Transaction before their try block, so they
 * must be called while no transaction is open, whereas DrawTriangles works either way.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;
using g3;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.Geometry3SharpFunctions;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer
{
    /// <summary>
    /// Holds one source geometry and the tolerances used to classify its triangles. Most public
    /// methods call FindTopTriangles again rather than caching its result.
    /// </summary>
    public class ProfileAnalizer
    {
        /// <summary>
        /// Set by the constructor when the source is a Mesh, and overwritten by FindTopTriangles
        /// when the source is a Solid. GetMeshTringles, GetToposolid and GetFloor all read it.
        /// </summary>
        private Autodesk.Revit.DB.Mesh _mesh;
        /// <summary>
        /// Set only when the source is a Solid. GetSolidTriangles is the only method that reads it.
        /// </summary>
        private Autodesk.Revit.DB.Solid _solid;
        private Autodesk.Revit.DB.Document _doc;
        private Autodesk.Revit.DB.GeometryObject _geometryObject;

        /// <summary>
        /// Stored by the constructor, but no method in this class reads it.
        /// </summary>
        private double _sideTolerance = 0.001;
        /// <summary>
        /// Threshold on the Z component of a unit normal, so values useful here lie between -1 and
        /// 1. For example, 0.01 accepts any triangle that tilts less than about 89.4 degrees from
        /// horizontal and faces upward.
        /// </summary>
        private double _topTolerance = 0.01;
        /// <summary>
        /// Level of detail passed to Face.Triangulate. The Revit API accepts values from 0 to 1,
        /// and 1 gives the finest tessellation.
        /// </summary>
        private double _meshDensity = 1.0;
        public ProfileAnalizer(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.GeometryObject geometryObject, double sideTolerance, double topTolerance)
        {
            this._geometryObject = geometryObject;
            this._sideTolerance = sideTolerance;
            this._topTolerance = topTolerance;
            this._doc = doc;
            // Only Solid and Mesh are recognised. Any other GeometryObject leaves both _solid and
            // _mesh null, and later calls that need _mesh will then fail or produce nothing.
            if (this._geometryObject is Autodesk.Revit.DB.Solid sld)
            {
                this._solid = sld;
            }
            else if (this._geometryObject is Autodesk.Revit.DB.Mesh msh)
            {
                this._mesh = msh;
            }

        }

        /// <summary>
        /// Builds a mesh from the top triangles of the geometry object.
        /// Top triangles are those whose normal Z component is greater than the top tolerance;
        /// if there are none, the triangles whose normal Z component is not positive are used.
        /// </summary>
        /// <returns></returns>
        public Autodesk.Revit.DB.Mesh GetTopProfile()
        {
            // An empty top list makes FindHighestTriangle return null, and AddTrianleVertices then
            // throws on that null triangle.
            var topTriangles = FindTopTriangles();

            var highestTraingle = FindHighestTriangle(topTriangles);

            List<Autodesk.Revit.DB.MeshTriangle> highestTriangles = new List<Autodesk.Revit.DB.MeshTriangle>();
            highestTriangles.Add(highestTraingle);

            List<Autodesk.Revit.DB.XYZ> trianglesVertices = new List<Autodesk.Revit.DB.XYZ>();
            AddTrianleVertices(highestTraingle, trianglesVertices);

            // The mesh is built from every top triangle, not just the highest one. It is null
            // whenever the builder fails or does not produce a Mesh outcome.
            Autodesk.Revit.DB.Mesh mesh = BuildMeshFromTriangels(topTriangles);

            return mesh;
        }

        public Autodesk.Revit.DB.Architecture.TopographySurface GetTopography()
        {
            var topTriagels = FindTopTriangles();
            // Passes the raw top triangles and the document to Utilities.CreateFromTriangles, and
            // returns whatever surface that call produces.
            var topoSrFace = Utilities.CreateFromTriangles(_doc, topTriagels);
            return topoSrFace;
        }

        /// <summary>
        /// Copies the curves of a CurveLoop into a CurveArray in loop order. GetFloor uses it
        /// because its pre-2023 floor and opening calls take CurveArray.
        /// </summary>
        public Autodesk.Revit.DB.CurveArray ToCurveArray(Autodesk.Revit.DB.CurveLoop curveLoop)
        {
            var curveArray = new Autodesk.Revit.DB.CurveArray();

            foreach(var curve in curveLoop)
            {
                curveArray.Append(curve);
            }

            return curveArray;
        }

        /// <summary>
        /// Drops points that lie within the application's ShortCurveTolerance of the previously
        /// kept point. It then removes trailing points that sit within that tolerance of the first
        /// point, so a closed run does not end on a duplicate of its start. It throws on an empty
        /// list because First() is called unconditionally.
        /// </summary>
        private IList<Autodesk.Revit.DB.XYZ> FilterClosestPoints(IList<Autodesk.Revit.DB.XYZ> points)
        {
            List<Autodesk.Revit.DB.XYZ> result = new List<Autodesk.Revit.DB.XYZ>() { points.First() };

            // The first point is compared with itself here, at distance 0, so it is not added
            // twice. Each later point is measured only against the last kept point, not against
            // all kept points.
            foreach(var point in points)
            {
                
                var distanceBetweenBefore = (point - result.Last()).GetLength();
                if (distanceBetweenBefore > (_doc.Application.ShortCurveTolerance))
                {
                    result.Add(point);
                }
            }

            // Example: for kept points A, B, C, where C is within tolerance of A, C is removed and
            // A, B remain. The Count > 1 check keeps at least the first point.
            while(result.Count > 1 && (result.Last()- result.First()).GetLength() < _doc.Application.ShortCurveTolerance)
            {
                result.Remove(result.Last());
            }

            return result;
        }

        public Toposolid GetToposolid(ElementId topotypeId , Level level)
        {

            Toposolid ts = null;
            var topTriagels = FindTopTriangles();


            // The WarningSwallower preprocessor is attached before Start, so it handles any
            // failures raised while this transaction commits.
            Autodesk.Revit.DB.Transaction tr = new Transaction(_doc);

            FailureHandlingOptions failureHandlingOptions = tr.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new WarningSwallower());
            tr.SetFailureHandlingOptions(failureHandlingOptions);
            tr.Start("Create floor");
            try
            {
                // For a Solid source, the FindTopTriangles call above has already replaced _mesh
                // with Utilities.SolidToMesh output, so this branch also runs for solids whenever
                // that output is not null. When _mesh is null, an empty transaction commits and
                // null is returned.
                bool isMeshGeometry = _mesh != null;
                if (isMeshGeometry)
                {
                    DMesh3 dMesh = Geometry3SharpFuncitons.ToDMesh3(topTriagels, _mesh);

                    List<CurveLoop> curveLoop = Geometry3SharpFuncitons.GetBoundaries(dMesh, true);

                    // Loops are sorted by area, largest first. This puts the outer boundary at
                    // index 0, ahead of any inner hole loops.
                    curveLoop = curveLoop.OrderByDescending(x => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>() {x })).ToList();

                    var insidePoints = Geometry3SharpFuncitons.GetInsidePoints(dMesh, _doc);
                    var boundaryPoints = Geometry3SharpFuncitons.GetBounadryPoints(dMesh, _doc);
                    // Boundary points are appended to the interior points, so the boundary
                    // elevations also shape the Toposolid surface.
                    insidePoints.AddRange(boundaryPoints);
                
                    int version = int.Parse(_doc.Application.VersionNumber);
                    
                   ts = Toposolid.Create(_doc, curveLoop, insidePoints, topotypeId, level.Id);
                    
                }
                tr.Commit();
            }
            catch (Exception e1)
            {
                // Any exception during creation undoes the whole transaction, and the method
                // returns null.
                tr.RollBack();
            }
            
            return ts;
        }

        public Floor GetFloor(FloorType floorType, Level level)
        {
            Autodesk.Revit.DB.Floor floor = null;
            var topTriagels = FindTopTriangles();
            

            Autodesk.Revit.DB.Transaction tr = new Transaction(_doc);
            tr.Start("Create floor");
            try
            {
                bool isMeshGeometry = _mesh != null;
                if (isMeshGeometry)
                {
                    DMesh3 dMesh = Geometry3SharpFuncitons.ToDMesh3(topTriagels, _mesh);

                    List<CurveLoop> curveLoop = Geometry3SharpFuncitons.GetBoundaries(dMesh, true);

                    // Sorting by area, largest first, is what makes curveArrayList.First() the
                    // floor outline on the pre-2023 path, with the remaining loops treated as
                    // openings.
                    curveLoop = curveLoop.OrderByDescending(x => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>() { x })).ToList();

                    var curveArrayList  = curveLoop.Select(x => ToCurveArray(x)).ToList();
                    

                    var insidePoints = Geometry3SharpFuncitons.GetInsidePoints(dMesh, _doc);
                    var boundaryPoints = Geometry3SharpFuncitons.GetBounadryPoints(dMesh, _doc);

                    int version = int.Parse(_doc.Application.VersionNumber);
                    // For a foundation slab type no floor is created here, so floor stays null and
                    // the GetSlabShapeEditor call below throws. The catch then rolls back and the
                    // method returns null.
                    if (floorType.IsFoundationSlab == false)
                    {
                        if(version < 2023)
                        {
                            // The older creation call takes only the first, largest loop. Any
                            // holes are cut afterwards as separate openings.
                            floor = UntilRevit2020.RevitApiOverrideUntil2020.CreateFloor(floorType, curveArrayList.First(), false);
                            if (floor?.IsValidObject == true && curveArrayList.Count > 1)
                            {
                                // Regenerating before NewOpening makes the new floor's geometry
                                // available before openings are cut into it.
                                _doc.Regenerate();
                                foreach (var curveArray in curveArrayList.Skip(1))
                                {
                                    // Each opening is attempted independently, so one loop that
                                    // Revit rejects does not stop the remaining holes or roll back
                                    // the floor.
                                    try
                                    {
                                        _doc.Create.NewOpening(floor, curveArray, false);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On Revit 2023 and later, all loops go to the creation call in one
                            // step, and the level comes from the level argument.
                            floor = AfterRevit2020.RevitApiOverrideAfter2020.CreateFloor(floorType.Document, curveLoop, floorType.Id, level.Id);
                        }
                        
                        
                    }
                    // The floor must be regenerated before its slab shape editor is requested and
                    // points are drawn.
                    _doc.Regenerate();
                    var slabShapeEditor = floor.GetSlabShapeEditor();
                    
                    if(slabShapeEditor!= null)
                    {
                        
                        // Boundary points are drawn before interior points. Each DrawPoint adds a
                        // shape point to the slab, so the flat floor takes the mesh's elevations.
                        foreach (var point in boundaryPoints)
                        {
                            slabShapeEditor.DrawPoint(point);
                        }
                        foreach (var point in insidePoints)
                        {
                            slabShapeEditor.DrawPoint(point);
                        }
                    }
                    
                }
                tr.Commit();
            }
            catch (Exception e1)
            {
                tr.RollBack();
            }
            
            return floor;
        }




        /// <summary>
        /// Draws the edges of the given triangles as one Generic Model DirectShape, which makes it
        /// possible to inspect a triangle set visually. Three bound lines are added per triangle.
        /// </summary>
        public Autodesk.Revit.DB.DirectShape DrawTriangles(List<Autodesk.Revit.DB.MeshTriangle> triangles)
        {
            List<Autodesk.Revit.DB.GeometryObject> geometries = new List<Autodesk.Revit.DB.GeometryObject>();
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc);

            Autodesk.Revit.DB.SubTransaction subtr = new Autodesk.Revit.DB.SubTransaction(_doc);

            // A Transaction can only start when no transaction is open. When one is already open
            // the document is modifiable, so a SubTransaction is used instead, and only whichever
            // one was started gets committed.
            if (!_doc.IsModifiable)
            {
                transaction.Start("wer323");
            }
            else
            {
                subtr.Start();
            }
                
                var ds = Autodesk.Revit.DB.DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));

                foreach (var triangle in triangles)
                {
                    var v1 = triangle.get_Vertex(0);
                    var v2 = triangle.get_Vertex(1);
                    var v3 = triangle.get_Vertex(2);

                    // Line.CreateBound throws for points closer than Revit's short-curve
                    // tolerance, so a degenerate triangle aborts the whole drawing.
                    geometries.Add(Autodesk.Revit.DB.Line.CreateBound(v1, v2));
                    geometries.Add(Autodesk.Revit.DB.Line.CreateBound(v1, v3));
                    geometries.Add(Autodesk.Revit.DB.Line.CreateBound(v2, v3));
                }
                ds.SetShape(geometries);

                if (transaction.HasStarted())
                {
                    transaction.Commit();
                }
                if(subtr.HasStarted())
                {
                    subtr.Commit();
                }
                


            

            return ds;
        }

        /// <summary>
        /// Rebuilds a Revit Mesh from MeshTriangles through TessellatedShapeBuilder. It returns
        /// null when any step throws or when the build outcome is not Mesh.
        /// </summary>
        private Autodesk.Revit.DB.Mesh BuildMeshFromTriangels(List<Autodesk.Revit.DB.MeshTriangle> triangles)
        {
            try
            {
                List<Autodesk.Revit.DB.TessellatedFace> faces = new List<Autodesk.Revit.DB.TessellatedFace>();

                foreach (var meshTriangle in triangles)
                {
                    var VertexList = Enumerable.Range(0, 3).Select(x => meshTriangle.get_Vertex(x)).ToList();
                    // Each triangle becomes one tessellated face with three vertices and no
                    // material, because InvalidElementId is passed.
                    Autodesk.Revit.DB.TessellatedFace tessellatedFace = new Autodesk.Revit.DB.TessellatedFace(VertexList, Autodesk.Revit.DB.ElementId.InvalidElementId);

                    faces.Add(tessellatedFace);
                }

                Autodesk.Revit.DB.TessellatedShapeBuilder builder = new Autodesk.Revit.DB.TessellatedShapeBuilder();
                // Both Target and Fallback are Mesh, so a successful build yields a Mesh rather
                // than a solid or a list of faces.
                builder.Fallback = Autodesk.Revit.DB.TessellatedShapeBuilderFallback.Mesh;
                builder.Target = Autodesk.Revit.DB.TessellatedShapeBuilderTarget.Mesh;

                // All faces go into a single connected face set, which must be closed before Build
                // is called.
                builder.OpenConnectedFaceSet(true);
                foreach (var face in faces)
                {
                    builder.AddFace(face);

                    builder.DoesFaceHaveEnoughLoopsAndVertices(face);
                }
                builder.CloseConnectedFaceSet();
                builder.Build();

                Autodesk.Revit.DB.TessellatedShapeBuilderResult result = builder.GetBuildResult();
                if (result.Outcome.Equals(Autodesk.Revit.DB.TessellatedShapeBuilderOutcome.Mesh))
                {
                    // Only the first geometrical object of the result is returned. If it is not a
                    // Mesh, the cast gives null.
                    var mesh = result.GetGeometricalObjects().First() as Autodesk.Revit.DB.Mesh;

                    return mesh;
                }

            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Collects every triangle of _mesh by index from 0 up to NumTriangles. _mesh must be
        /// non-null, otherwise reading NumTriangles throws.
        /// </summary>
        private List<Autodesk.Revit.DB.MeshTriangle> GetMeshTringles()
        {
            List<Autodesk.Revit.DB.MeshTriangle> allTriangles = new List<Autodesk.Revit.DB.MeshTriangle>();
            int triangleCounter = 0;
            while (triangleCounter < _mesh.NumTriangles)
            {
                var triangle = _mesh.get_Triangle(triangleCounter);
                allTriangles.Add(triangle);
                triangleCounter++;
            }
            return allTriangles;
        }

        /// <summary>
        /// Triangulates each face of _solid at _meshDensity and concatenates the resulting
        /// triangles in face order. No vertices are shared or merged across faces.
        /// </summary>
        private List<Autodesk.Revit.DB.MeshTriangle> GetSolidTriangles()
        {
            List<Autodesk.Revit.DB.MeshTriangle> allTriangles = new List<Autodesk.Revit.DB.MeshTriangle>();

            foreach (Autodesk.Revit.DB.Face face in _solid.Faces)
            {
                Autodesk.Revit.DB.Mesh mesh = face.Triangulate(_meshDensity);
                int tcnt = 0;
                while (tcnt < mesh.NumTriangles)
                {
                    var triangle = mesh.get_Triangle(tcnt);
                    allTriangles.Add(triangle);
                    tcnt++;
                }
            }

            return allTriangles;
        }


        /// <summary>
        /// Returns the triangles that share an edge with any selected triangle, excluding the
        /// selected triangles themselves. A triangle that borders several selected triangles is
        /// added once for each of them.
        /// </summary>
        private List<Autodesk.Revit.DB.MeshTriangle> GetNeighbors(List<Autodesk.Revit.DB.MeshTriangle> allTriangles, List<Autodesk.Revit.DB.MeshTriangle> selectedTriangles)
        {
            List<Autodesk.Revit.DB.MeshTriangle> neighbors = new List<Autodesk.Revit.DB.MeshTriangle>();
            foreach (var otherTriangle in allTriangles)
            {
                if (selectedTriangles.Any(x => x.Equals(otherTriangle)))
                {
                    continue;
                }
                else
                {
                    foreach (var selectedTriangle in selectedTriangles)
                    {
                        var sharesEdge = SharesEdge(selectedTriangle, otherTriangle);

                        if (sharesEdge)
                        {
                            neighbors.Add(otherTriangle);
                            
                        }

                    }
                }
            }
            return neighbors;
        }

        /// <summary>
        /// Like GetNeighbors, but works from a pooled vertex list instead of triangle objects. The
        /// skip test uses exact List.Contains, while the edge test in SharesEdge2 compares with
        /// IsAlmostEqualTo.
        /// </summary>
        private List<Autodesk.Revit.DB.MeshTriangle> GetNeighbors2(List<Autodesk.Revit.DB.MeshTriangle> allTriangles, List<Autodesk.Revit.DB.XYZ> trianglesVertices)
        {
            List<Autodesk.Revit.DB.MeshTriangle> neighbors = new List<Autodesk.Revit.DB.MeshTriangle>();
            foreach (var otherTriangle in allTriangles)
            {

                var v1 = otherTriangle.get_Vertex(0);
                var v2 = otherTriangle.get_Vertex(1);
                var v3 = otherTriangle.get_Vertex(2);

                var otherTrianglesVertices = new List<Autodesk.Revit.DB.XYZ>() { v1, v2, v3 };

                var containsAll = trianglesVertices.Contains(v1) && trianglesVertices.Contains(v2) && trianglesVertices.Contains(v3);

                if (containsAll)
                {
                    continue;
                }
                else
                {

                    var sharesEdge = SharesEdge2(trianglesVertices, otherTrianglesVertices);

                    if (sharesEdge)
                    {
                        neighbors.Add(otherTriangle);

                    }

                }
            }
            return neighbors;
        }
        /// <summary>
        /// Each pair of the other triangle's vertices (0-1, 0-2, 1-2) is tested for whether both
        /// vertices appear somewhere in the pooled list. Those two vertices may come from different
        /// source triangles, so a match does not guarantee a true shared edge.
        /// </summary>
        bool SharesEdge2(List<Autodesk.Revit.DB.XYZ> trianglesVertices, List<Autodesk.Revit.DB.XYZ> otherTriangleVertices)
        {
            // Two triangles share an edge if they have two vertices in common
            if (trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[0])) && trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[1])))
            {
                return true;
            }
            else if (trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[0])) && trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[2])))
            {
                return true;
            }
            else if (trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[1])) && trianglesVertices.Any(x => x.IsAlmostEqualTo(otherTriangleVertices[2])))
            {
                return true;
            }

            return false;
        }

        private List<Autodesk.Revit.DB.XYZ> GetTrianleVertices(Autodesk.Revit.DB.MeshTriangle triangle)
        {
            List<Autodesk.Revit.DB.XYZ> vertices = new List<Autodesk.Revit.DB.XYZ>();
            var v1 = triangle.get_Vertex(0);
            var v2 = triangle.get_Vertex(1);
            var v3 = triangle.get_Vertex(2);

            vertices.Add(v1);
            vertices.Add(v2);
            vertices.Add(v3);
            return vertices;
        }


        /// <summary>
        /// Appends only the vertices not already present, using List.Contains, so the list behaves
        /// like a set of points.
        /// </summary>
        private void AddTrianleVertices(Autodesk.Revit.DB.MeshTriangle triangle, List<Autodesk.Revit.DB.XYZ> vertices)
        {
            var v1 = triangle.get_Vertex(0);
            var v2 = triangle.get_Vertex(1);
            var v3 = triangle.get_Vertex(2);
            if (!vertices.Contains(v1))
            {
                vertices.Add(v1);
            }
            if (!vertices.Contains(v2))
            {
                vertices.Add(v2);
            }
            if (!vertices.Contains(v3))
            {
                vertices.Add(v3);
            }
        }


        /// <summary>
        /// Example: for vertices (0,0,0), (1,0,0), (0,1,0), the normal is (0,0,1), so Z = 1 exceeds
        /// 0.01 and the triangle counts as top. Listing the same vertices in reverse order gives Z
        /// = -1, so the result depends on triangle winding.
        /// </summary>
        public List<Autodesk.Revit.DB.MeshTriangle> FindTopTriangles()
        {
            List<Autodesk.Revit.DB.MeshTriangle> allTriangles = new List<Autodesk.Revit.DB.MeshTriangle>();
            List<Autodesk.Revit.DB.MeshTriangle> topTriangles = new List<Autodesk.Revit.DB.MeshTriangle>();


            // Replacing _mesh here changes the state that GetToposolid and GetFloor rely on
            // afterwards, so for a Solid source this method must run before their _mesh checks.
            if (this._geometryObject is Autodesk.Revit.DB.Solid sld)
            {
                _mesh = Utilities.SolidToMesh(sld);
            }

            allTriangles = GetMeshTringles();

            topTriangles = allTriangles.Where(x => CalculateNormal(x).Z > _topTolerance).ToList();

            if (topTriangles.Count == 0)
            {
                // When no triangle faces up, this falls back to the horizontal and downward-facing
                // triangles, which catches meshes whose winding yields downward normals. Triangles
                // with 0 < Z <= _topTolerance appear in neither set.
                topTriangles = allTriangles.Where(x => CalculateNormal(x).Z <= 0).ToList();
            }
            return topTriangles;
        }

        /// <summary>
        /// Compares all nine vertex pairings within IsAlmostEqualTo tolerance, and returns true as
        /// soon as two matches are counted.
        /// </summary>
        private bool SharesEdge(Autodesk.Revit.DB.MeshTriangle triangle1, Autodesk.Revit.DB.MeshTriangle triangle2)
        {
            // Two triangles share an edge if they have two vertices in common
            int commonVertices = 0;
            for (int i = 0; i < 3; i++)
            {
                var vertex1 = triangle1.get_Vertex(i);
                for (int j = 0; j < 3; j++)
                {
                    var vertex2 = triangle2.get_Vertex(j);

                    if (vertex1.IsAlmostEqualTo(vertex2))
                    {
                        commonVertices++;
                        if (commonVertices == 2)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates the face normal at the centre of the face's UV bounding box. For a trimmed
        /// face that point may lie outside the face's actual boundary.
        /// </summary>
        private Autodesk.Revit.DB.XYZ CalculateNormal(Autodesk.Revit.DB.Face face)
        {
            Autodesk.Revit.DB.BoundingBoxUV bbox = face.GetBoundingBox();
            Autodesk.Revit.DB.UV midPoint = new Autodesk.Revit.DB.UV((bbox.Max.U + bbox.Min.U) / 2.0, (bbox.Max.V + bbox.Min.V) / 2.0);
            Autodesk.Revit.DB.XYZ normal = face.ComputeNormal(midPoint);
            return normal;
        }
        private Autodesk.Revit.DB.XYZ CalculateNormal(Autodesk.Revit.DB.MeshTriangle triangle)
        {
            Autodesk.Revit.DB.XYZ v0 = triangle.get_Vertex(0);
            Autodesk.Revit.DB.XYZ v1 = triangle.get_Vertex(1);
            Autodesk.Revit.DB.XYZ v2 = triangle.get_Vertex(2);

            // The cross product of the two edges from v0 gives a normal that follows the
            // right-hand rule with the vertex order, and it is scaled to unit length so its Z can
            // be compared with _topTolerance.
            Autodesk.Revit.DB.XYZ normal = (v1 - v0).CrossProduct(v2 - v0).Normalize(); ;

            return normal;
        }

        /// <summary>
        /// Returns the triangle that owns the single highest vertex. Because the comparison is
        /// strictly greater, the earliest triangle wins on ties. An empty list returns null.
        /// </summary>
        public Autodesk.Revit.DB.MeshTriangle FindHighestTriangle(List<Autodesk.Revit.DB.MeshTriangle> triangles)
        {
            Autodesk.Revit.DB.MeshTriangle heighestTriangle = null;
            double maxZ = double.MinValue;

            foreach (var triangle in triangles)
            {
                for (var i = 0; i < 3; i++)
                {
                    if (triangle.get_Vertex(i).Z > maxZ)
                    {
                        maxZ = triangle.get_Vertex(i).Z;
                        heighestTriangle = triangle;
                    }

                }
            }
            return heighestTriangle;
        }
    }
}
