/*
 * Groups mesh triangles into connected patches with a depth-first flood fill. An R-tree over each
 * triangle's Rectangle finds candidate neighbours quickly. A candidate joins the current group
 * only if AreSameBorders holds and its NormalOrientation equals that of the triangle being
 * expanded. A hash set of unassigned triangles supplies the seed for each new group. The R-tree
 * shrinks along with the set, so a triangle that has been claimed is never found again.
 */
using System.Collections.Generic;
using System.Linq;
using RTree;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS
{
    internal class MeshTriangleElementSorter: IMeshTriangleElementSorter
    {
        public IList<List<MeshTriangleElement>> Sort(IList<MeshTriangleElement> meshTriangleElements)
        {
            var elementsSorted = new List<List<MeshTriangleElement>>();
            // The set and the tree start with the same elements and shrink together. The set
            // decides when to start a new group, and the tree limits which neighbours can still be
            // found.
            var set = new HashSet<MeshTriangleElement>(meshTriangleElements);
            var rTree = CreateRTree(meshTriangleElements);

            while (set.Any())
            {
                var element = set.Pop();
                // The seed is removed from the tree first, so that querying with its own rectangle
                // does not return the seed as its own neighbour.
                RemoveFromRtree(rTree, new List<MeshTriangleElement>{element});
                List<MeshTriangleElement> chainOfElements = new List<MeshTriangleElement>();
                var chain = new Stack<MeshTriangleElement>();
                chain.Push(element);
                while(chain.Any())
                {
                    var last = chain.Pop();
                    // The tree compares bounding rectangles only, so overlapping triangles with no
                    // shared border are returned here and filtered out in the next two steps.
                    var nearElements = GetNearElements(rTree, last);
                    var elementsWithSameBorder = GetElementsWithSameBorder(last, nearElements);
                    // Example: A and B share a border and have the same orientation, and C shares
                    // a border with B but has the opposite orientation. The result is the groups
                    // {A, B} and {C}, with C later becoming a seed of its own.
                    var finElements = ElementsWithSameNormal(last, elementsWithSameBorder);
                    AddElementsToCahin(chain,finElements);
                    // Claimed neighbours leave the set and the tree before the next pop, so each
                    // triangle lands in exactly one group. Without the tree removal, two adjacent
                    // triangles would keep finding each other and the stack would never empty.
                    RemoveElementsFromSet(set, finElements);
                    chainOfElements.Add(last);
                    RemoveFromRtree(rTree, finElements);
                }
                elementsSorted.Add(chainOfElements);
            }
            // An empty input gives an empty list.
            return elementsSorted;
        }

        private void RemoveFromRtree(RTree<MeshTriangleElement> rTree,
            IList<MeshTriangleElement> meshTriangleElements)
        {
            foreach (var meshTriangleElement in meshTriangleElements)
            {
                // Delete is given the same rectangle that Add used, so the entry can be located
                // and removed.
                rTree.Delete(meshTriangleElement.Rectangle, meshTriangleElement);
            }
        }

        private void AddElementsToCahin(Stack<MeshTriangleElement> chain, IList<MeshTriangleElement> finElements)
        {
            foreach (var meshTriangleElement in finElements)
            {
                chain.Push(meshTriangleElement);
            }
        }

        private void RemoveElementsFromSet(HashSet<MeshTriangleElement> hashSet, IList<MeshTriangleElement> finElements)
        {
            foreach (var finElement in finElements)
            {
                hashSet.Remove(finElement);
            }
        }

        private IList<MeshTriangleElement> ElementsWithSameNormal(MeshTriangleElement element, IList<MeshTriangleElement> elementsWithSameBorder)
        {
            return elementsWithSameBorder.Where(x => x.NormalOrientation.Equals(element.NormalOrientation)).ToList();
        }

        private IList<MeshTriangleElement> GetElementsWithSameBorder(MeshTriangleElement meshTriangleElement,
            IList<MeshTriangleElement> nearElements)
        {
            return nearElements.Where(x => x.AreSameBorders(meshTriangleElement)).ToList();
        }

        private IList<MeshTriangleElement> GetNearElements(RTree<MeshTriangleElement> rTree,
            MeshTriangleElement last)
        {
            return rTree.Intersects(last.Rectangle).ToList();
        }

        private RTree<MeshTriangleElement> CreateRTree(IList<MeshTriangleElement> meshTriangleElements)
        {
            var rTree = new RTree<MeshTriangleElement>();
            foreach (var meshTriangleElement in meshTriangleElements)
            {
                rTree.Add(meshTriangleElement.Rectangle, meshTriangleElement);
            }
            return rTree;
        }
    }
}
