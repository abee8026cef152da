/*
 * Pulls faces, or faces and meshes paired with transforms, out of Revit geometry. Get stores the
 * document first because both helpers read it. It then resolves a picked reference to its element,
 * stepping into the linked document when the reference hits a link instance. The element's
 * geometry is moved by the link's total transform, so the faces come back in host coordinates. The
 * Collect methods recurse through geometry elements and instances. The transform variants keep
 * symbol geometry and compose instance transforms instead of baking them in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS
{
    internal class FaceCollector : IFaceCollector
    {
        private Document _doc;

        public IList<Face> Get(Reference reference, Document doc)
        {
            _doc = doc;
            var element = GetElement(reference);
            var transform = GetTransform(reference);
            // ComputeReferences makes the returned faces carry references. For a non-linked
            // element the identity transform leaves its geometry unchanged.
            var geometry = element.get_Geometry(new Options() { ComputeReferences = true }).GetTransformed(transform);
            return CollectFaces(geometry);
        }

        private Element GetElement(Reference reference)
        {
            var element = _doc.GetElement(reference);
            if (element is not RevitLinkInstance instance)
            {
                return element;
            }

            var linkDoc = instance.GetLinkDocument();
            // LinkedElementId names the element inside the linked file, not in the host document.
            var element2 = linkDoc.GetElement(reference.LinkedElementId);
            return element2;
        }

        private Transform GetTransform(Reference reference)
        {
            if (_doc.GetElement(reference) is not RevitLinkInstance instance)
            {
                return Transform.Identity;
            }

            var transform = instance.GetTotalTransform();
            return transform;
        }

        public IList<Face> CollectFaces(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case Face face:
                    return new List<Face> { face };
                case GeometryElement geometryElement:
                    return geometryElement.SelectMany(CollectFaces).ToList();
                case GeometryInstance geometryInstance:
                    // GetInstanceGeometry returns geometry already placed by the instance
                    // transform, so no transform is tracked here. Curves, points and meshes fall
                    // through to the empty list.
                    return geometryInstance.GetInstanceGeometry().SelectMany(CollectFaces).ToList();
                case Solid solid:
                    return solid.Faces.Cast<Face>().ToList();
            }

            return new List<Face>();
        }

        public IList<(Face, Transform)> CollectFacesWithTransform(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case Face face:
                    return new List<(Face, Transform)> { (face, Transform.Identity) };
                case GeometryElement geometryElement:
                    return geometryElement.SelectMany(CollectFacesWithTransform).ToList();
                case GeometryInstance geometryInstance:
                    // Symbol geometry stays in the family's own coordinates, so the instance
                    // transform is multiplied on the left of each child's transform. With an outer
                    // instance T1 holding an inner T2, a face ends up paired with T1 * T2.
                    return geometryInstance.GetSymbolGeometry().SelectMany(CollectFacesWithTransform)
                        .Select(s => (s.Item1, geometryInstance.Transform * s.Item2)).ToList();
                case Solid solid:
                    return solid.Faces.Cast<Face>().Select(s => (s, Transform.Identity)).ToList();
            }

            return new List<(Face, Transform)>();
        }
        /// <summary>
        /// Mirrors the face variant for meshes, composing transforms the same way; solids and bare
        /// faces yield nothing.
        /// </summary>
        public IList<(Mesh,Transform)> CollectMeshesWithTransform(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {   
                case GeometryElement geometryElement:
                    return geometryElement.SelectMany(CollectMeshesWithTransform).ToList();
                case GeometryInstance geometryInstance:
                    return geometryInstance.GetSymbolGeometry().SelectMany(CollectMeshesWithTransform)
                        .Select(s => (s.Item1, geometryInstance.Transform * s.Item2)).ToList();
                case Mesh mesh:
                    return new List<(Mesh, Transform)>
                    {
                        (mesh, Transform.Identity),
                    };
            }

            return new List<(Mesh, Transform)>();
        }
    }
}
