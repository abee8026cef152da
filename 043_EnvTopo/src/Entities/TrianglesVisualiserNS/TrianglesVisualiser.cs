/*
 * Draws triangles and points into the Revit document stored by Init, which must be called before
 * either Visualise overload. Each triangle becomes a Generic Model DirectShape built from one
 * tessellated face. When the shape builder yields nothing, a single-facet topography surface is
 * created instead. Points become text notes in the active view, labelled with their Ids. The
 * triangle overload joins an already open transaction when the document is modifiable, while the
 * point overload always starts its own.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Microsoft.Practices.ObjectBuilder2;

namespace EnvTopo.Entities.TrianglesVisualiserNS
{
    public class TrianglesVisualiser : ITrianglesVisualiser
    {
        private Document _doc;

        public void Visualise(IList<GeometryEntities.MeshTriangle> triangles)
        {
            using (var transaction = new Transaction(_doc))
            {
                // A modifiable document means a transaction is already open elsewhere, and
                // starting a second one would throw. So this transaction is started, and later
                // committed, only when the document was not yet modifiable.
                var wasModifiable = _doc.IsModifiable;
                if (!wasModifiable) transaction.Start("Create MeshPoints Visualisation");
                // Each triangle is handled on its own; a return inside the lambda only moves on to
                // the next triangle.
                triangles.ForEach(x =>
                {
                    var faceListFromVertexIndices = new List<TessellatedFace>();
                    faceListFromVertexIndices.Add(new TessellatedFace(
                        x.Points.Select(s => s.Point.ToXYZ()).ToList(), ElementId.InvalidElementId));
                    // This is null when the builder produced no geometry, which sends the triangle
                    // to the topography fallback.
                    var g3 = GeometryObjectFromFaces(faceListFromVertexIndices, ElementId.InvalidElementId);
                    if (g3 == null)
                    {
                        // Any exception from creating the surface or setting its comment is
                        // swallowed, so a failed triangle leaves no element and raises no error.
                        try
                        {
                            // One facet over the triangle's three points, indexed 0, 1 and 2 in
                            // the order of x.Points.
                            var vertices = new List<PolymeshFacet>()
                            {
                                new PolymeshFacet(0, 1, 2)
                            };
                            var toposurface = Autodesk.Revit.DB.Architecture.TopographySurface.Create(_doc,
                                x.Points.Select(s => s.Point.ToXYZ()).ToList(), vertices);
                            var comm = toposurface.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                            if (comm == null) return;
                            // The triangle Id is written to the instance comments so the surface
                            // can be traced back to its triangle.
                            comm.Set(x.Id.ToString());
                        }
                        catch
                        {
                            // ignored
                        }

                        return;
                    }

                    var ds = CreateDirectShape(_doc, new List<GeometryObject> { g3 });
                    // Naming the shape with the triangle Id ties it back to its source triangle.
                    ds.Name = x.Id.ToString();
                });
                if (!wasModifiable) transaction.Commit();
            }
        }

        public void Visualise(IList<GeometryEntities.MeshPoint> points)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Create MeshPoints Visualisation");
                foreach (var meshPoint in points)
                {
                    // Each note uses width 1 and the default text note type. It is placed at
                    // FlatPoint rather than Point, in whichever view is active.
                    TextNote.Create(_doc, _doc.ActiveView.Id, meshPoint.FlatPoint.ToXYZ(), 1,
                        meshPoint.Id.ToString(), _doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
                }

                transaction.Commit();
            }
        }

        private GeometryObject GeometryObjectFromFaces(List<TessellatedFace> facesList, ElementId lineStyleId)
        {
            var builder = new TessellatedShapeBuilder();
            // Null faces are dropped before any are added to the builder.
            facesList = facesList.Where(x => x != null).ToList();
            // Salvage lets the builder return whatever valid geometry it can, instead of failing
            // outright.
            builder.Fallback = TessellatedShapeBuilderFallback.Salvage;
            // The faces go into one face set; the true argument marks that set as possibly closed.
            builder.OpenConnectedFaceSet(true);
            facesList.ForEach(x => builder.AddFace(x));
            // An invalid id leaves the builder's default graphics style in place.
            if (!lineStyleId.Equals(ElementId.InvalidElementId))
                builder.GraphicsStyleId = lineStyleId;
            builder.CloseConnectedFaceSet();
            // AnyGeometry accepts either a solid or a mesh as the result.
            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder.Build();
            var result = builder.GetBuildResult();
            GeometryObject geomObj;
            try
            {
                // Only the first built object is kept. An empty result makes First throw, which is
                // turned into null.
                geomObj = result.GetGeometricalObjects().First();
            }
            catch
            {
                geomObj = null;
            }

            return geomObj;
        }

        private DirectShape CreateDirectShape(Document doc, List<GeometryObject> geometryObjects)
        {
            // An empty list returns null. Null entries are filtered out before SetShape.
            if (!geometryObjects.Any()) return null;
            var catId = new ElementId(BuiltInCategory.OST_GenericModel);
            var ds = DirectShape.CreateElement(doc, catId);
            ds.SetShape(geometryObjects.Where(x => x != null).ToList());
            return ds;
        }

        /// <summary>
        /// Stores the document used for every element the Visualise overloads create, so it must be
        /// called before either of them.
        /// </summary>
        public void Init(Document doc)
        {
            _doc = doc;
        }
    }
}
