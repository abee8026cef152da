/*
 * Splits a list of faces into groups that touch through shared edges. Each group starts from one
 * face taken from the remaining set. A stack-driven depth-first walk then pulls in every neighbour
 * still in that set, so each face lands in one group only. The outer loop repeats until the set is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.Extensions;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS
{
    internal class ConnectFaceSorter : IConnectFaceSorter
    {
        public IList<List<Face>> SortByConnection(IList<Face> faces)
        {
            var connectedFaceDict = new List<List<Face>>();
            var visited = new HashSet<Face>(faces);

            while (visited.Any())
            {
                var faceStack = new Stack<Face>();
                var chain = new List<Face>();

                // The outer loop ends only when the set empties, so the seed has to leave it here.
                // Neighbours are removed before they are pushed, so no face is pushed twice.
                faceStack.Push(visited.Pop());

                while (faceStack.Any())
                {
                    var item = faceStack.Pop();
                    chain.Add(item);

                    var nearFaces = GetNearFaces(item, visited);
                    RemoveElementsFromSet(visited, nearFaces);
                    AddElementsToChain(faceStack, nearFaces);
                }

                connectedFaceDict.Add(chain);
            }

            return connectedFaceDict;
        }

        private void AddElementsToChain(Stack<Face> chain, IList<Face> nearFaces)
        {
            foreach (var nearFace in nearFaces)
            {
                chain.Push(nearFace);
            }
        }

        private void RemoveElementsFromSet(HashSet<Face> hashSet, IList<Face> nearFaces)
        {
            foreach (var nearFace in nearFaces)
            {
                hashSet.Remove(nearFace);
            }
        }

        private IList<Face> GetNearFaces(Face face, HashSet<Face> hashSet)
        {
            var cast = face.EdgeLoops.Cast<EdgeArray>();
            var enumerable = cast.SelectMany(s => s.Cast<Edge>().ToList());
            // Each edge has a face on each side, at indices 0 and 1. The current face is already
            // out of the set, so only unvisited neighbours pass the filter. For example, A sharing
            // an edge with B, plus an isolated C, gives the groups {A,B} and {C}.
            return enumerable.SelectMany(s => Enumerable.Range(0, 2).Select(i => s.GetFace(i)))
                .Where(hashSet.Contains).Distinct()
                .ToList();
        }
    }
}
