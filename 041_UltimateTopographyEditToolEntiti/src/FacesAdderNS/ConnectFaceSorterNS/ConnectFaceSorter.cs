/*
 * Splits a set of faces into groups of faces connected through shared edges, using a depth-first
 * walk with an explicit stack. A hash set holds every face not yet placed in a group. Each face is
 * removed from it when first reached, so each input face ends up in exactly one group. For
 * example, if faces A and B share an edge and C touches neither, the result is two lists, {A, B}
 * and {C}, in an order that depends on the set.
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
            var chains = new List<List<Face>>();
            var hashSet = new HashSet<Face>(faces);

            while (hashSet.Any())
            {
                // Seeds a new group from a face still left in the set; the outer loop ends once
                // the set is empty.
                var face = hashSet.Pop();

                var chain = new Stack<Face>();
                chain.Push(face);

                var chainFaces = new List<Face>();

                while (chain.Any())
                {
                    var f = chain.Pop();

                    chainFaces.Add(f);
                    var nearFaces = GetNearFaces(f, hashSet);
                    // Neighbours are removed before they are pushed, so a face reachable from
                    // several others is pushed once and never added to two groups.
                    RemoveElementsFromSet(hashSet, nearFaces);
                    AddElementsToChain(chain, nearFaces);
                }

                chains.Add(chainFaces);
            }

            return chains;
        }

        private void AddElementsToChain(Stack<Face> chain, IList<Face> nearFaces)
        {
            foreach (var item in nearFaces)
                chain.Push(item);
        }

        private void RemoveElementsFromSet(HashSet<Face> hashSet, IList<Face> nearFaces)
        {
            foreach (var item in nearFaces)
                hashSet.Remove(item);
        }

        /// <summary>
        /// Each edge reports the two faces it bounds through GetFace(0) and GetFace(1). The
        /// Contains filter drops faces that were already visited, including the face itself, so
        /// only unvisited neighbours come back.
        /// </summary>
        private IList<Face> GetNearFaces(Face face, HashSet<Face> hashSet) => face.EdgeLoops.Cast<EdgeArray>().SelectMany(s => s.Cast<Edge>().ToList()).SelectMany(s => Enumerable.Range(0, 2).Select(s.GetFace)).Where(hashSet.Contains).Distinct().ToList();
    }
}
