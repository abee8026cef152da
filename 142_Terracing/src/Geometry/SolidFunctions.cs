/*
 * Builds Revit solids from elements, meshes or faces. CreateSolidByFloor extrudes a floor's
 * contour over its full height plus a margin, and GetSolid returns the first top-level solid of an
 * element. The three CreateTessellatedFaces overloads turn g3 meshes, Revit meshes or Revit faces
 * into TessellatedFace lists. CreateSolidByTessellatedFaces feeds such a list to a
 * TessellatedShapeBuilder to produce geometry. Failures in the extrusion and in the build are
 * caught and yield null or an empty list.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

namespace Terracing.Geometry
{
    internal static class SolidFunctions
    {

        /// <summary>
        /// The extrusion starts reserveHeight below the floor's bounding box and is 2 ×
        /// reserveHeight taller than the box, so it passes both the bottom and the top. Example: a
        /// box from Z 10 to 10.5 with the contour at Z 10.5 gives a shift of 10 − 10.5 − 0.1 =
        /// −0.6, a base at 9.9 and a height of 0.7, reaching 10.6.
        /// </summary>
        public static Solid CreateSolidByFloor(Floor castFloor)
        {
            // формирование контура для экструзии объёма террасы

            List<CurveLoop> contours = castFloor.GetContourByFloor();

            // получение ограничивающей коробки перекрытия и задание габаритов объема

            BoundingBoxXYZ bBFacialContour = castFloor.get_BoundingBox(null);

            // размер запаса по высоте экструзии для некорректных контуров
            double reserveHeight = 0.1;

            double height = Math.Abs(bBFacialContour.Max.Z - bBFacialContour.Min.Z) + (reserveHeight * 2);

            // создание translation transform для перемещения экструдируемого контура ниже низа перекрытия с запасом

            double moveTiBasis = bBFacialContour.Min.Z - contours.First().First().GetEndPoint(0).Z - reserveHeight;

            var translationTransform = Transform.CreateTranslation(moveTiBasis * XYZ.BasisZ);

            contours = contours.Select(x => CurveLoop.CreateViaTransform(x, translationTransform)).ToList();

            Solid solid = null;

            try
            {
                // If the contours cannot be extruded, the exception is swallowed and null is
                // returned, so callers must check for null.
                solid = GeometryCreationUtilities.CreateExtrusionGeometry(contours, XYZ.BasisZ, height);
            }
            catch
            {
            }

            return solid;
        }

        /// <summary>
        /// Only top-level geometry objects are searched, so a solid nested inside a
        /// GeometryInstance is not found and the result is null. The first Solid is returned
        /// whatever its volume.
        /// </summary>
        public static Solid GetSolid(Element castElement)
        {
            // получение солида

            Solid solid = null;

            GeometryElement geomElem = castElement.get_Geometry(new Options() { IncludeNonVisibleObjects = true, ComputeReferences = true });

            // Получение первого объемного объекта (Solid)
            solid = geomElem.FirstOrDefault(x => x is Solid) as Solid;

            return solid;
        }

        public static List<TessellatedFace> CreateTessellatedFaces(List<DMesh3> meshes)
        {
            // формирование плоских треугольников на основе меша

            List<TessellatedFace> tessellatedFaces = new List<TessellatedFace>();
            
            foreach (DMesh3 mesh in meshes)
            {
                // TriangleIndices yields only the IDs of triangles in use, which need not run from
                // 0 to count − 1, so vertices are fetched by these IDs.
                List<int> meshIndices = mesh.TriangleIndices().ToList();

                foreach (int i in meshIndices)
                {
                    Vector3d v0 = new Vector3d() {x = 0, y = 0, z = 0 };
                    Vector3d v1 = new Vector3d() { x = 0, y = 0, z = 0 };
                    Vector3d v2 = new Vector3d() { x = 0, y = 0, z = 0 };

                    mesh.GetTriVertices(i, ref v0, ref v1, ref v2);

                    XYZ xYZ_0 = new XYZ(v0.x, v0.y, v0.z);
                    XYZ xYZ_1 = new XYZ(v1.x, v1.y, v1.z);
                    XYZ xYZ_2 = new XYZ(v2.x, v2.y, v2.z);

                    List<XYZ> triangleXYZs = new List<XYZ>() { xYZ_0, xYZ_1, xYZ_2 };

                    // Each triangle becomes its own face with no material.
                    TessellatedFace tessellatedFace = new TessellatedFace(triangleXYZs, ElementId.InvalidElementId);

                    tessellatedFaces.Add(tessellatedFace);
                }
            }

            return tessellatedFaces;
        }

        public static List<TessellatedFace> CreateTessellatedFaces(List<Mesh> meshes)
        {
            // формирование плоских треугольников на основе меша

            List<TessellatedFace> tessellatedFaces = new List<TessellatedFace>();

            foreach (Mesh mesh in meshes)
            {
                List<MeshTriangle> meshTriangles = new List<MeshTriangle>();
                
                // Triangles are copied out by index first; each then yields a three-vertex face
                // with no material.
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    MeshTriangle meshTriangle = mesh.get_Triangle(i);
                    meshTriangles.Add(meshTriangle);
                }

                foreach (MeshTriangle meshTriangle in meshTriangles)
                {
                    List<XYZ> triangleXYZs = new List<XYZ>();

                    for (int i = 0; i < 3; i++)
                    {
                        XYZ xYZ = meshTriangle.get_Vertex(i);
                        triangleXYZs.Add(xYZ);
                    }

                    TessellatedFace tessellatedFace = new TessellatedFace(triangleXYZs, ElementId.InvalidElementId);

                    tessellatedFaces.Add(tessellatedFace);
                }
            }

            return tessellatedFaces;
        }

        /// <summary>
        /// Turns each face into one TessellatedFace from its boundary points; each loop,
        /// including inner ones, becomes its own outline.
        /// </summary>
        public static List<TessellatedFace> CreateTessellatedFaces(List<Face> faces)
        {
            // формирование плоских треугольников на основе грани

            List<TessellatedFace> tessellatedFaces = new List<TessellatedFace>();

            foreach (Face face in faces)
            {
                // Every curve is tessellated separately and its points are appended, so the point
                // shared by consecutive curves appears twice. The pass below removes such
                // near-duplicates.
                List<CurveLoop> curveLoops = face.GetEdgesAsCurveLoops().ToList();
                
                List<IList<XYZ>> allLoops = new List<IList<XYZ>>();

                foreach (CurveLoop curveLoop in curveLoops)
                {
                    List<XYZ> curveLoopPoints = new List<XYZ>();

                    foreach (Curve curve in curveLoop)
                    {
                        List<XYZ> curvePoints = curve.Tessellate().ToList();
                        curveLoopPoints.AddRange(curvePoints);
                    }

                    allLoops.Add(curveLoopPoints);
                }

                // удаление слишком близких точек

                foreach (IList<XYZ> allPoints in allLoops)
                for(int i = 0; i < allPoints.Count; )
                {
                    // This loop runs once for each point list in allLoops. It compares each point
                    // with the next, wrapping from the last point to the first, and on a gap below
                    // ShortCurveTolerance removes the next point and retests the same index.
                    // Example: for P, P, Q, the second P is dropped, then Q is compared with P.
                    int next = i == allPoints.Count - 1 ? 0 : i + 1;

                    double length = allPoints[i].DistanceTo(allPoints[next]);

                    if(length >= GlobalVars.App.ShortCurveTolerance)
                    {
                        i++;

                        continue;
                    }

                    else
                    {
                        allPoints.RemoveAt(next);

                        continue;
                    }
                }

                TessellatedFace tessellatedFace = new TessellatedFace(allLoops, ElementId.InvalidElementId);

                tessellatedFaces.Add(tessellatedFace);
            }

            return tessellatedFaces;
        }

        /// <summary>
        /// Faces are added to one connected face set opened as a solid, and faces the builder finds
        /// short of loops or vertices are skipped silently. With the AnyGeometry target and the
        /// Salvage fallback, the result may hold meshes or partial geometry instead of a solid. Any
        /// exception returns an empty list.
        /// </summary>
        public static List<GeometryObject> CreateSolidByTessellatedFaces(List<TessellatedFace> tessellatedFaces)
        {
            // метод создания солида на основе плоских треугольников

            List<GeometryObject> solids = new List<GeometryObject>();

            try
            {
                TessellatedShapeBuilder tessellatedShapeBuilder = new TessellatedShapeBuilder();

                tessellatedShapeBuilder.OpenConnectedFaceSet(true);

                for (int i = 0; i < tessellatedFaces.Count; i++)
                {
                    if (tessellatedShapeBuilder.DoesFaceHaveEnoughLoopsAndVertices(tessellatedFaces[i]))
                        tessellatedShapeBuilder.AddFace(tessellatedFaces[i]);
                }

                tessellatedShapeBuilder.CloseConnectedFaceSet();

                tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
                tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Salvage;

                tessellatedShapeBuilder.Build();

                TessellatedShapeBuilderResult buildResult = tessellatedShapeBuilder.GetBuildResult();

                solids = buildResult.GetGeometricalObjects().ToList();
            }
            catch (Exception)
            {
            }

            return solids;
        }
    }
}
