/*
 * Converts Revit floors and elements to solids, and turns mesh triangles or face outlines into
 * TessellatedFaces. The last overload feeds such faces into a TessellatedShapeBuilder to get
 * geometry objects. The other three overloads each produce the face list that this builder
 * overload takes as input.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using g3;

internal static class GeometryConversion
{
    public static Solid FloorToSolid(Floor floor)
    {
        List<CurveLoop> crvs = GeometryHelpers.GetFloorProfile(floor);
        // The floor's bounding box sets the extrusion's vertical range, and the profile loops only
        // give its footprint.
        BoundingBoxXYZ outl = floor.get_BoundingBox(null);
        double halfZ = 0.1;
        double height = Math.Abs(outl.Max.Z - outl.Min.Z) + 2 * halfZ;
        // The shift moves the loops so that the first curve's start sits 0.1 below the box bottom,
        // and the extrusion then reaches 0.1 above the top. For example, with Min.Z 0, Max.Z 1 and
        // the profile at Z 1, the shift is -1.1, the loops end up at -0.1, and a height of 1.2
        // gives a top at 1.1.
        double dOtstup = outl.Min.Z - crvs.First().First().GetEndPoint(0).Z - halfZ;
        Transform tr = Transform.CreateTranslation(dOtstup * XYZ.BasisZ); 
        crvs = crvs.Select(x => CurveLoop.CreateViaTransform(x, tr)).ToList();

        Solid solid = null;
        // If the extrusion fails, the exception is swallowed and the method returns null.
        try
        {
            solid = GeometryCreationUtilities.CreateExtrusionGeometry(crvs, XYZ.BasisZ, height);
        }
        catch
        {
        }
        return solid;
    }
    public static Solid ElementToSolid(Element el)
    {
        Solid solid = null;
        Options op = new Options { IncludeNonVisibleObjects = true, ComputeReferences = true };
        GeometryElement geo = el.get_Geometry(op);
        // Only top-level solids are found here, and the first one is taken. If there is none, the
        // result is null.
        solid = geo.FirstOrDefault(x => x is Solid) as Solid;
        return solid;
    }
    public static List<TessellatedFace> FacesToTessellatedFaces(List<DMesh3> meshes)
    {
        List<TessellatedFace> faces = new List<TessellatedFace>();
        foreach (DMesh3 mesh in meshes)
        {
            // Each triangle of each g3 mesh becomes its own three-vertex face with no material.
            List<int> indexesTri = mesh.TriangleIndices().ToList();
            foreach (int ind in indexesTri)
            {
                Vector3d p0 = new Vector3d();
                Vector3d p1 = new Vector3d();
                Vector3d p2 = new Vector3d();
                mesh.GetTriVertices(ind, ref p0, ref p1, ref p2); // index of the triangle which will be extracted

                // create the vertices for each triangle
                var v0 = new XYZ(p0.x, p0.y, p0.z);
                var v1 = new XYZ(p1.x, p1.y, p1.z);
                var v2 = new XYZ(p2.x, p2.y, p2.z);

                List<XYZ> points = new List<XYZ> { v0, v1, v2 }; // create a list of vertices
                TessellatedFace face = new TessellatedFace(points, ElementId.InvalidElementId);
                faces.Add(face);
            }
        }
        return faces;
    }
    public static List<TessellatedFace> FacesToTessellatedFaces(List<Mesh> meshes)
    {
        List<TessellatedFace> faces = new List<TessellatedFace>();
        foreach (Mesh mesh in meshes)
        {
            List<MeshTriangle> meshTriangles = new List<MeshTriangle>();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                meshTriangles.Add(triangle);
            }
            // Each triangle of the Revit mesh becomes one three-vertex face, the same way as in
            // the g3 overload.
            foreach (MeshTriangle triangle in meshTriangles)
            {
                List<XYZ> points = new List<XYZ>();
                for (int i = 0; i < 3; i++)
                {
                    XYZ p = triangle.get_Vertex(i);
                    points.Add(p);
                }
                TessellatedFace face = new TessellatedFace(points, ElementId.InvalidElementId);
                faces.Add(face);
            }
        }
        return faces;
    }
    public static List<TessellatedFace> FacesToTessellatedFaces(List<Face> faces)
    {
        List<TessellatedFace> newRevitFaces = new List<TessellatedFace>();
        foreach (Face _face in faces)
        {
            // The points of all edge loops of the face, including inner loops, are appended to one
            // list, so the result is a single outline per face.
            List<CurveLoop> loops = _face.GetEdgesAsCurveLoops().ToList();
            List<XYZ> XYZs = new List<XYZ>();
            foreach (CurveLoop loop in loops)
            {
                foreach (Curve curve in loop)
                {
                    List<XYZ> pts = curve.Tessellate().ToList();
                    XYZs.AddRange(pts);
                }
            }
            // Neighbouring curves share an endpoint, so tessellation repeats points. The loop
            // removes any point closer than the short-curve tolerance to the point before it. It
            // compares again without advancing, so that runs of near points collapse, and the last
            // point is also compared with the first.
            for (int i = 0; i < XYZs.Count;)
            {
                int k = i == XYZs.Count - 1 ? 0 : i + 1;
                double dist = XYZs[i].DistanceTo(XYZs[k]);
                if (dist < RevitContext.RevitApplication.ShortCurveTolerance)
                {
                    XYZs.RemoveAt(k);
                }
                else
                {
                    i++;
                }
            }
            TessellatedFace face = new TessellatedFace(XYZs, ElementId.InvalidElementId);
            newRevitFaces.Add(face);
        }
        return newRevitFaces;
    }

    public static List<GeometryObject> FacesToTessellatedFaces(List<TessellatedFace> faces)
    {
        
        List<GeometryObject> geometries = new List<GeometryObject>();
        try
        {
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            // The builder opens one connected face set with true, which marks it as meant to
            // enclose a solid.
            builder.OpenConnectedFaceSet(true);
            for (int i = 0; i < faces.Count; i++)
            {
                // Faces the builder reports as lacking enough loops or vertices are skipped
                // instead of being added.
                if (builder.DoesFaceHaveEnoughLoopsAndVertices(faces[i]))
                {
                    builder.AddFace(faces[i]);
                }
            }
            builder.CloseConnectedFaceSet();
            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            // With the Salvage fallback, the build can return whatever geometry it manages when a
            // full solid cannot be made. Any exception yields an empty list.
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            builder.Build();

            TessellatedShapeBuilderResult result = builder.GetBuildResult();
            geometries = result.GetGeometricalObjects().ToList();
        }
        catch (Exception) { }
        return geometries;
    }
}
