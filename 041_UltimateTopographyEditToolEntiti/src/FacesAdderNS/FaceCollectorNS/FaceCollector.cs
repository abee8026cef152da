/*
 * Resolves a picked reference to its element, including elements inside a linked model, and
 * flattens that element's geometry into faces. For a link, the geometry is moved by the link's
 * total transform so the faces sit in host coordinates. GetElement and GetTransform read the
 * document that Get stores, so Get must run before them. Two further recursive walkers collect
 * faces or meshes and keep each item's instance transform instead of applying it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS
{
    internal class FaceCollector : IFaceCollector
    {
        /// <summary>
        /// Overwritten on every Get call; the private helpers depend on it being set.
        /// </summary>
        private Document _doc;

        public IList<Face> Get(Reference reference, Document doc)
        {
            _doc = doc;
            var element = GetElement(reference);
            var transform = GetTransform(reference);
            // ComputeReferences makes the returned faces carry references; for a non-linked
            // element the transform is Identity, so the geometry keeps its own coordinates.
            var geometry = element.get_Geometry(new Options { ComputeReferences = true }).GetTransformed(transform);
            return CollectFaces(geometry);
        }

        private Element GetElement(Reference reference)
        {
            var element = _doc.GetElement(reference);
            if (element is not RevitLinkInstance instance)
                return element;

            // A reference into a link names the link instance in the host document and the actual
            // element through LinkedElementId in the link document.
            return instance.GetLinkDocument().GetElement(reference.LinkedElementId);
        }

        private Transform GetTransform(Reference reference)
        {
            // Uses the same link test as GetElement, so the transform always matches the element
            // returned.
            if (_doc.GetElement(reference) is not RevitLinkInstance instance)
                return Transform.Identity;

            return instance.GetTotalTransform();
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
                    // GetInstanceGeometry returns geometry already placed by the instance, so no
                    // transform has to be tracked here. Curves, points and other types fall
                    // through to an empty list.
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
                    var transform = geometryInstance.Transform;
                    // Symbol geometry is untransformed, so the instance transform is composed onto
                    // each child's transform, outer first. An outer translation of (10,0,0) over
                    // an inner one of (0,5,0) gives a face transform of (10,5,0).
                    return geometryInstance.GetSymbolGeometry()
                        .SelectMany(CollectFacesWithTransform)
                        .Select(s => (s.Item1, transform * s.Item2)).ToList();
                case Solid solid:
                    return solid.Faces.Cast<Face>().Select(s => (s, Transform.Identity)).ToList();
            }

            return new List<(Face, Transform)>();
        }

        /// <summary>
        /// Only meshes are gathered: faces and solids fall through to the empty list.
        /// </summary>
        public IList<(Autodesk.Revit.DB.Mesh, Transform)> CollectMeshesWithTransform(GeometryObject geometryObject)
        {
            switch (geometryObject)
            {
                case GeometryElement geometryElement:
                    return geometryElement.SelectMany(CollectMeshesWithTransform).ToList();
                case GeometryInstance geometryInstance:
                {
                    var transform = geometryInstance.Transform;
                    return geometryInstance.GetSymbolGeometry()
                        .SelectMany(CollectMeshesWithTransform)
                        .Select(s => (s.Item1, transform * s.Item2)).ToList();
                }
                case Autodesk.Revit.DB.Mesh mesh:
                    return new List<(Autodesk.Revit.DB.Mesh, Transform)> { (mesh, Transform.Identity) };
            }

            return new List<(Autodesk.Revit.DB.Mesh, Transform)>();
        }
    }
}
