/*
 * Splits a face into sub-areas made of connected mesh triangles. It triangulates the transformed
 * face and keeps only triangles that pass IsValid. The injected sorter then groups those
 * triangles, and one SubArea is built per group from the original face, the document and the
 * transformed face. A null transformed face or a face that yields no mesh gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class FaceSubAreaAnalyser : IFaceSubAreaAnalyser
    {
        private readonly IMeshTriangleElementSorter _meshTriangleElementSorter;
        private Document _doc;

        public FaceSubAreaAnalyser(IMeshTriangleElementSorter meshTriangleElementSorter)
        {
            _meshTriangleElementSorter = meshTriangleElementSorter;
        }

        public IList<ISubArea> GetSubAreas(Document doc, Face face, Transform transform, Face transformedFace)
        {
            if (transformedFace == null) return new List<ISubArea>();
            // _doc is kept in a field only so CreateSubAreas can pass it to each SubArea. It must
            // be set before CreateSubAreas runs, and every call overwrites it.
            _doc = doc;
            IList<List<MeshTriangleElement>> setOfMeshTriangles = GetSetOfMeshTriangles(transformedFace);
            return CreateSubAreas(setOfMeshTriangles, face, transformedFace);
        }

        private IList<List<MeshTriangleElement>> GetSetOfMeshTriangles(Face face)
        {
            var mesh = face.Triangulate();
            // A face that yields no mesh gives no groups, so no sub-areas are created.
            if (mesh == null) return new List<List<MeshTriangleElement>>();
            var meshTriangleElements = GetMeshTriangleElements(mesh, face);
            return SortMeshTriangleElements(meshTriangleElements);
        }

        private IList<List<MeshTriangleElement>> SortMeshTriangleElements(
            IList<MeshTriangleElement> meshTriangleElements)
        {
            return _meshTriangleElementSorter.Sort(meshTriangleElements);
        }

        private IList<MeshTriangleElement> GetMeshTriangleElements(Mesh mesh, Face face)
        {
            // Triangles are read by index from 0 to NumTriangles - 1, and any that fail IsValid
            // are dropped before grouping.
            return Enumerable.Range(0, mesh.NumTriangles)
                .Select(mesh.get_Triangle)
                .Select(s => new MeshTriangleElement(s, face))
                .Where(x => x.IsValid())
                .ToList();
        }

        private IList<ISubArea> CreateSubAreas(IList<List<MeshTriangleElement>> setOfMeshTriangles, Face face,
            Face transformedFace)
        {
            return setOfMeshTriangles.Select(s => new SubArea(s, face, _doc, transformedFace)).Cast<ISubArea>().ToList();
        }
    }
}
