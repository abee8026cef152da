/*
 * Returns a face expressed in document coordinates by matching edges rather than transforming the
 * face directly. When the combined document and instance transform is the identity, the original
 * face is returned unchanged. Otherwise the geometry element is transformed by the document
 * transform and its faces are collected. The first collected face whose edge curves match the
 * original face's edges, moved by the combined transform, is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurvesComparer;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.Creation;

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

        public Autodesk.Revit.DB.Face Transform(Autodesk.Revit.DB.Face face, Transform docTransform, Transform instanceTransform, GeometryElement geometryElement)
        {
            // The product docTransform * instanceTransform is the same combined transform later
            // applied to the original face's edges.
            if((docTransform * instanceTransform).IsIdentity)
            {
                return face;
            }

            var transformedElement = TransformGeomElement(geometryElement, docTransform);
            // FirstOrDefault yields null when no collected face matches.
            return CollectFaces(transformedElement).FirstOrDefault(x => AreEqual(x,face, docTransform * instanceTransform));
        }

        private bool AreEqual(Autodesk.Revit.DB.Face transformedFace, Autodesk.Revit.DB.Face initialFace, Transform transform)
        {
            return AreEdgesEqual(transformedFace, initialFace, transform);
        }

        private bool AreEdgesEqual(Autodesk.Revit.DB.Face transformedFace, Autodesk.Revit.DB.Face initialFace, Transform transform)
        {
            var transformedCurves = (transformedFace.GetEdgesAsCurveLoops().SelectMany(s => s.ToList())).ToList();
            // Moving the initial curves by the combined transform puts both curve sets in the same
            // space before comparison.
            var initialCurves = (initialFace.GetEdgesAsCurveLoops().SelectMany(s => s.ToList()).Select(s => s.CreateTransformed(transform))).ToList();

            // A count mismatch is rejected cheaply before the full set comparison.
            if(transformedCurves.Count != initialCurves.Count)
            {
                return false;
            }

            return _curvesComparer.AreSetsEqual(transformedCurves, initialCurves);
        }

        private IList<Autodesk.Revit.DB.Face> CollectFaces(GeometryElement transformedElement)
        {
            return _faceCollector.CollectFaces(transformedElement);
        }

        private GeometryElement TransformGeomElement(GeometryElement geometryElement, Transform transform)
        {
            return geometryElement.GetTransformed(transform);
        }
    }
}
