/*
 * Splits a face into groups of mesh triangles and wraps each group as a sub-area. The transformed
 * face is triangulated, each triangle becomes a MeshTriangleElement, and invalid ones are dropped.
 * The injected sorter groups the rest, and each group becomes a SubArea that also receives the
 * untransformed face, the document and the transformed face.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class FaceSubAreaAnalyser : IFaceSubAreaAnalyser
    {
        private readonly IMeshTriangleElementSorter _meshTriangleElementSorter;
        private Document _doc;

        //Головной сборщик полигонов - нормалей у них будет одинаковая ориентация, и каждый полигон будет иметь минимум одну общую точку с полигонами из группы
        public FaceSubAreaAnalyser(IMeshTriangleElementSorter meshTriangleElementSorter)
        {
            _meshTriangleElementSorter = meshTriangleElementSorter;
        }

        /// <summary>
        /// Returns an empty list when transformedFace is null. The document is kept in a field only
        /// so that CreateSubAreas can pass it on, and each call overwrites it.
        /// </summary>
        public IList<ISubArea> GetSubAreas(Document doc, Face face, Transform transform, Face transformedFace)
        {
            if (transformedFace is null) return new List<ISubArea>();
            _doc = doc;
            var setOfMeshTriangles = GetSetOfMeshTriangles(transformedFace);
            return CreateSubAreas(setOfMeshTriangles, face,transformedFace);
        }

        private IList<List<MeshTriangleElement>> GetSetOfMeshTriangles(Face face)
        {
            // Only the transformed face is triangulated, so the triangles and their grouping are
            // in transformed coordinates, while face is only handed on to each SubArea.
            var mesh = face.Triangulate(150);
            if (mesh is null) return new List<List<MeshTriangleElement>>();
            
            var meshTriangleElements = GetMeshTriangleElements(mesh, face);
            return SortMeshTriangleElements(meshTriangleElements);
        }
        
        private IList<List<MeshTriangleElement>> SortMeshTriangleElements(
            IList<MeshTriangleElement> meshTriangleElements)
        {
            return _meshTriangleElementSorter.Sort(meshTriangleElements);
        }

        private IList<MeshTriangleElement> GetMeshTriangleElements(Mesh mesh,Face face)
        {

            // Triangle indices run from 0 to NumTriangles - 1. Elements that fail IsValid are
            // filtered out here, so they never reach the sorter or any sub-area.
            return Enumerable.Range(0,mesh.NumTriangles)
                .Select(mesh.get_Triangle).Select(s=>new MeshTriangleElement(s,face)).Where(x=>x.IsValid()).ToList();
        }

        private IList<ISubArea> CreateSubAreas(IList<List<MeshTriangleElement>> setOfMeshTriangles,Face face, Face transformedFace)
        {
            return setOfMeshTriangles.Select(s => new SubArea(s,face,_doc,transformedFace)).Cast<ISubArea>().ToList();
        }
    }
}
