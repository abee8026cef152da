/*
 * Turns one element's geometry into a list of ElementSet2 entries, with the mesh entries first and
 * then one entry per face. Each pass reads the element's geometry with default options and asks
 * the face finder for either meshes or faces. Meshes are wrapped as MeshItem objects. Each face is
 * copied through the face transformer, then the original and its copy go to the face intersector,
 * and the returned section list is stored beside the original face. The three collaborators are
 * set once in the constructor and only read afterwards.
 */
using UltimateTopographyEditTool.GlobalNS;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Environment.Data.UI;
using Environment.Utilities.UI;

namespace Environment.Plugins.DataCopier
{
    internal sealed class ElementGeometryReader : ElementReader, IInstanceCollector
    {
        private readonly IFaceFinder faceFinder;

        private readonly IFaceIntersector faceIntersector;

        private readonly IFaceTransformer faceTransformer;

        public ElementGeometryReader(IFaceFinder faceFinder, IFaceIntersector faceIntersector, IFaceTransformer faceTransformer)
        {
            this.faceFinder = faceFinder;
            this.faceIntersector = faceIntersector;
            this.faceTransformer = faceTransformer;
        }

        /// <summary>
        /// A null element returns an empty list instead of throwing. Otherwise, mesh entries come
        /// before face entries in the joined result.
        /// </summary>
        public IList<ElementSet2> CollectInstances(Document document, Element element, Transform transform)
        {
            if (element == null)
            {
                return new List<ElementSet2>();
            }
            IList<ElementSet2> first = CollectMeshes(document, element, transform);
            IList<ElementSet2> second = CollectFaces(document, element, transform);
            return first.Concat(second).ToList();
        }

        private IList<ElementSet2> CollectFaces(Document document, Element element, Transform transform)
        {
            // A fresh default Options is used, so this pass sees the same geometry as
            // CollectMeshes, which reads it separately.
            GeometryElement geometry = element.get_Geometry(new Options());
            IList<(Face, Transform)> faces = faceFinder.FindFaces(geometry);
            // The copies are built in the same order as the faces, which is what lets the next
            // statement pair each face with its own copy by index.
            IList<Face> faceCopies = TransformFaces(geometry, faces, transform);
            // The intersector gets the original face, the outer transform and the same-index copy.
            // The face's own transform from the finder is used only when making the copy.
            return faces.Select(((Face, Transform) e, int index) => (Faces: e, Sections: faceIntersector.IntersectFaces(document, e.Item1, transform, faceCopies[index])))
                .Select(e => new ElementSet2(e.Faces.Item1, e.Sections))
                .ToList();
        }

        private IList<Face> TransformFaces(GeometryElement geometry, IList<(Face, Transform)> faces, Transform transform)
        {
            // Each copy combines the face's own transform with the outer transform, and the whole
            // geometry element is passed along with them.
            return faces.Select(((Face, Transform) e) => TransformFace(e.Item1, e.Item2, transform, geometry)).ToList();
        }

        private Face TransformFace(Face face, Transform faceTransform, Transform transform, GeometryElement geometry)
        {
            return faceTransformer.TransformFace(face, faceTransform, transform, geometry);
        }

        private IList<ElementSet2> CollectMeshes(Document document, Element element, Transform transform)
        {
            GeometryElement geometry = element.get_Geometry(new Options());
            // The tuple's first item is already typed as Mesh, so the `is Mesh` test only drops
            // null meshes. Each MeshItem receives both the mesh's own transform and the outer
            // transform.
            return faceFinder.FindMeshes(geometry)
                .Where(e => e.Item1 is Mesh)
                .Select(((Mesh, Transform) e) => new MeshItem(document, e.Item1, e.Item2, transform))
                .ToList()
                .Select(e => new ElementSet2(e))
                .ToList();
        }
    }
}
