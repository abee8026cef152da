/*
 * Finds the face that corresponds to a given Revit face once the combined document and instance
 * transform is applied. Transform returns the input face unchanged when that transform is
 * identity. Otherwise it transforms the geometry element, collects its faces through the injected
 * collector, and returns the first face whose edges match the original edges moved by the combined
 * transform. It returns null when no face matches.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FacesTransformerNS
{
    internal class FacesTransformer : IFacesTransformer
    {
        private readonly IFaceCollector _faceCollector;
        private readonly ICurvesComparer _curvesComparer;

        public FacesTransformer(IFaceCollector faceCollector, ICurvesComparer curvesComparer)
        {
            _faceCollector = faceCollector;
            _curvesComparer = curvesComparer;
        }

        public Face Transform(Face face, Transform docTransform, Transform instanceTransform, GeometryElement geometryElement)
        {
            if((docTransform * instanceTransform).IsIdentity) 
                return face;

            // The element is moved by the document transform alone, while the original face's
            // edges are moved by the combined transform before comparison.
            var transformedElement = TransformGeomElement(geometryElement, docTransform);
            return CollectFaces(transformedElement)
                .FirstOrDefault(x => AreEqual(x, face, docTransform * instanceTransform));
        }
        private bool AreEqual(Face transformedFace, Face initialFace, Transform transform)
        {
            return AreEdgesEqual(transformedFace, initialFace, transform);
        }

        private bool AreEdgesEqual(Face transformedFace, Face initialFace, Transform transform)
        {
            // Edges from all loops are flattened into one list, so which loop an edge belongs to
            // does not affect the match.
            var transformedEdges = transformedFace.GetEdgesAsCurveLoops().SelectMany(s => s.ToList()).ToList();
            var untransformedEdges = initialFace.GetEdgesAsCurveLoops().SelectMany(s => s.ToList()).Select(s => s.CreateTransformed(transform)).ToList();
            // Faces with a different edge count are rejected before the comparer is called.
            if(transformedEdges.Count != untransformedEdges.Count)
                return false;
            return _curvesComparer.AreSetsEqual(transformedEdges, untransformedEdges);
        }

        private IList<Face> CollectFaces(GeometryElement transformedElement)
        {
            return _faceCollector.CollectFaces(transformedElement);
        }

        private GeometryElement TransformGeomElement(GeometryElement geometryElement, Transform transform)
        {
            return geometryElement.GetTransformed(transform);
        }
    }
}
