/*
 * Turns an element's geometry into add-face areas by two passes over freshly fetched geometry with
 * default Options. Each non-null mesh becomes its own area holding one mesh sub-area. Each face
 * the collector returns is passed through the faces transformer, and the face sub-area analyser
 * then splits it into the sub-areas of one area. Mesh areas come first in the result, followed by
 * face areas.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesTransformerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS
{
    internal class DefaultAddFaceAreaAnalyser : IDefaultAddFaceAreaAnalyser
    {
        private readonly IFaceCollector _faceCollector;
        private readonly IFaceSubAreaAnalyser _faceSubAreaAnalyser;
        private readonly IFacesTransformer _facesTransformer;

        public DefaultAddFaceAreaAnalyser(IFaceCollector faceCollector, IFaceSubAreaAnalyser faceSubAreaAnalyser, IFacesTransformer facesTransformer)
        {
            _faceCollector = faceCollector;
            _faceSubAreaAnalyser = faceSubAreaAnalyser;
            _facesTransformer = facesTransformer;
        }

        public IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform)
        {
            // A null element gives an empty list instead of an exception.
            if (element == null)
            {
                return new List<AddFaceArea>();
            }

            var meshAreas = CollectMeshAreas(mainDocument, element, transform);
            var facesAreas = CollectFacesAreas(mainDocument, element, transform);

            return meshAreas.Concat(facesAreas).ToList();
        }

        private IList<AddFaceArea> CollectFacesAreas(Document mainDocument, Element element, Transform transform)
        {
            var geometry = element.get_Geometry(new Options());
            var facesWithTransform = _faceCollector.CollectFacesWithTransform(geometry);
            // The transformed faces are built in the same order as facesWithTransform, so the
            // index in the next Select pairs each face with its own transformed counterpart.
            var transformedFaces = CollectTransformedFaces(geometry, facesWithTransform, transform);

            return facesWithTransform
                .Select(
                    (y, index) 
                        => (y, _faceSubAreaAnalyser.GetSubAreas(mainDocument, y.face, transform * y.transform, transformedFaces[index]))
                )
                .Select(s => new AddFaceArea(mainDocument, s.Item2))
                .ToList();
        }

        private IList<Face> CollectTransformedFaces(GeometryElement geometryElement,
            IList<(Face Face, Transform Transform)> facesWithTransform, Transform transform)
        {
            return facesWithTransform
                .Select(s => GetTransformedFace(s.Face, transform, s.Transform, geometryElement))
                .ToList();
        }

        private Face GetTransformedFace(Face face, Transform docTransform, Transform instanceTransform, GeometryElement geometryElement)
        {
            return _facesTransformer.Transform(face, docTransform, instanceTransform, geometryElement);
        }

        private IList<AddFaceArea> CollectMeshAreas(Document mainDocument, Element element, Transform transform)
        {
            var geometry = element.get_Geometry(new Options());
            var facesWithTransform = _faceCollector.CollectMeshesWithTransform(geometry);

            // Null meshes are dropped, and each remaining mesh is wrapped alone in its own area.
            return facesWithTransform
                .Where(x => x.Item1 != null)
                .Select(s =>
                    new MeshSubArea(mainDocument,s.Item1, transform * s.Item2))
                .ToList()
                .Select(s => new AddFaceArea(mainDocument, new List<ISubArea>{s}))
                .ToList();
        }
    }
}
