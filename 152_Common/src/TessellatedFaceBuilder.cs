/*
 * Turns each face into its own solid by triangulating it and passing the triangles to a
 * tessellated shape builder that aborts rather than falling back. It then wraps all collected
 * solids in one DirectShape of the given category. A local transaction is opened only when the
 * document is not already modifiable.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class TessellatedFaceBuilder
{
    public static Element CreateSolidElement(this Document d, List<Face> faces, string item1, BuiltInCategory bic)
    {
        List<Solid> srcSolid = new List<Solid>();

        var ttsb = new TessellatedShapeBuilder()
        {
            Fallback = TessellatedShapeBuilderFallback.Abort,
            Target = TessellatedShapeBuilderTarget.Solid
        };

        foreach (var face in faces)
        {
            // Clearing per face keeps triangles from earlier faces out of this face's build.
            ttsb.Clear();
            // Triangular Planes
            var mesh = face.Triangulate();
            // Each triangle becomes a list of its three vertices, in mesh order.
            var pts = Enumerable.Range(0, mesh.NumTriangles).Select(i => mesh.get_Triangle(i)).Select(t => new List<XYZ>() { t.get_Vertex(0), t.get_Vertex(1), t.get_Vertex(2) }).ToList();

            // Triangular Face
            var ttfs = new List<TessellatedFace>();
            foreach (var pt in pts)
            {
                var ttf = new TessellatedFace(pt, ElementId.InvalidElementId);

                ttfs.Add(ttf);
            }

            // Triangle plane → Solid
            ttsb.OpenConnectedFaceSet(true);
            foreach (var ttf in ttfs)
            {
                ttsb.AddFace(ttf);
            }
            ttsb.CloseConnectedFaceSet();
            ttsb.Build();
            var ttsbr = ttsb.GetBuildResult();

            // Faces whose build produced nothing add no entry; otherwise the first Solid among the
            // built objects is kept.
            if (ttsbr.Outcome.Equals(TessellatedShapeBuilderOutcome.Nothing) is false)
            {
                var solid = ttsbr.GetGeometricalObjects().Where(g => g is Solid).Cast<Solid>().FirstOrDefault();
                srcSolid.Add(solid);
            }
        }

        Element element = null;

        // Revit rejects model changes outside a transaction, so one is started and committed here
        // unless a caller already has one open.
        if (d.IsModifiable is false)
        {
            using (Transaction trans = new Transaction(d))
            {
                trans.Start("Castings Complete Solid");
                element = DirectShapeFactory.CreateDirectShape(d, (IList<Solid>)srcSolid, item1, bic);
                trans.Commit();
            }
        }
        else
        {
            element = DirectShapeFactory.CreateDirectShape(d, (IList<Solid>)srcSolid, item1, bic);
        }
        return element;
    }
}
