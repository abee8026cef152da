/*
 * Builds the list of AddFaceArea objects for a Revit element's geometry, with areas from meshes
 * first and areas from faces after them. The face collector finds meshes and faces, each paired
 * with its own transform. The document transform passed in is multiplied with each pair's
 * transform before it is handed on. Each face is also run through the faces transformer, and the
 * sub-area analyser then gets the original face, the combined transform and the transformed face.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesTransformerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.AddFaceElementFactoryNS.AddFaceAreaAnalyserNS.DefaultAddFaceAreaAnalyserNS
{
    internal class DefaultAddFaceAreaAnalyser : IDefaultAddFaceAreaAnalyser
    {
        private readonly IFaceCollector _faceCollector;
        private readonly IFaceSubAreaAnalyser _faceSubAreaAnalyser;
        private readonly IFacesTransformer _facesTransformer;

        public DefaultAddFaceAreaAnalyser(
            IFaceCollector faceCollector,
            IFaceSubAreaAnalyser faceSubAreaAnalyser,
            IFacesTransformer facesTransformer)
        {
            _faceCollector = faceCollector;
            _faceSubAreaAnalyser = faceSubAreaAnalyser;
            _facesTransformer = facesTransformer;
        }

        public IList<AddFaceArea> Analyse(Document mainDocument, Element element, Transform transform)
        {
            // A null element returns an empty list before any geometry is read, so callers always
            // get a list.
            if (element == null)
                return new List<AddFaceArea>();
            var meshFaces = CollectMeshAreas(mainDocument, element, transform);
            var faceAreas = CollectFacesAreas(mainDocument, element, transform);

            // Concat keeps mesh areas ahead of face areas in the result.
            return meshFaces.Concat(faceAreas).ToList();
        }

        private IList<AddFaceArea> CollectFacesAreas(Document mainDocument, 
            Element element, Transform transform)
        {
            // Geometry is read with default Options, and CollectMeshAreas reads it again on its
            // own.
            var geometryElement = element.get_Geometry(new Options());
            var facesWithTransform = _faceCollector.CollectFacesWithTransform(geometryElement);
            var transformedFaces = CollectTransformedFaces(geometryElement, facesWithTransform, transform);
            // The list index pairs each face with its transformed copy. This works only because
            // CollectTransformedFaces keeps the order and count of facesWithTransform.
            var subAreasWithTransform = facesWithTransform.Select((y, index) =>
                new
                {
                    y.Item1,
                    SubAreas = _faceSubAreaAnalyser.GetSubAreas(mainDocument, y.Item1, transform * y.Item2,
                        transformedFaces[index])
                });

            // Each collected face yields exactly one AddFaceArea holding all of its sub-areas.
            return subAreasWithTransform.Select(s =>new AddFaceArea(mainDocument, s.SubAreas)).ToList();
        }

        private IList<Face> CollectTransformedFaces(GeometryElement geometryElement, IList<(Face, Transform)> facesWithTransform, Transform transform)
        {
            return facesWithTransform.Select(s =>
                GetTransformedFace(s.Item1, transform, s.Item2, geometryElement)).ToList();
        }

        private Face GetTransformedFace(Face face, Transform docTransform, Transform instanceTransform,
            GeometryElement geometryElement)
        {
            // Both transforms and the whole geometry element go to the faces transformer, so the
            // face is not transformed here.
            return _facesTransformer.Transform(face, docTransform, instanceTransform, geometryElement);
        }

        private IList<AddFaceArea> CollectMeshAreas(Document mainDocument, 
            Element element, Transform transform)
        {
            var geometryElement = element.get_Geometry(new Options());
            var meshesWithTransform = _faceCollector.CollectMeshesWithTransform(geometryElement);

            // Entries with a null mesh are dropped. Each remaining mesh becomes a one-item
            // sub-area list, so every mesh yields its own AddFaceArea.
            return meshesWithTransform.Where(x => x.Item1 != null)
                .Select(
                    s => new MeshSubArea(mainDocument, s.Item1, 
                        transform * s.Item2))
                .Select(s => new List<MeshSubArea> {s}).ToList()
                .Select(s => new AddFaceArea(mainDocument, s.Select(x => (ISubArea)x).ToList())).ToList();
        }
    }
}
