/*
 * Groups mesh triangles into connected patches with a flood fill. An R-tree of triangle rectangles
 * supplies candidate neighbours. A candidate joins the current group only if it shares a border
 * with the triangle being expanded and has an equal NormalOrientation. A set tracks triangles not
 * yet placed, and each pass of the outer loop takes a seed from it and grows a group depth-first
 * with a stack. The group lists triangles in the order they are popped from the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTree;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.SubAreaNS;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.MeshTriangleElementSorterNS
{
    internal class MeshTriangleElementSorter : IMeshTriangleElementSorter
    {
        public IList<List<MeshTriangleElement>> Sort(IList<MeshTriangleElement> meshTriangleElements)
        {
            // Each triangle is indexed by its Rectangle, so a neighbour lookup only tests
            // triangles whose rectangles overlap instead of the whole input.
            var rTree = CreateRTree(meshTriangleElements);
            // The set holds triangles not yet placed in any group. The outer loop runs while it
            // has items, so an empty input returns an empty list.
            var hashSet = new HashSet<MeshTriangleElement>(meshTriangleElements);
            List<List<MeshTriangleElement>> listOfChains = new();

            while (hashSet.Any())
            {
                MeshTriangleElement start = hashSet.Pop();
                Stack<MeshTriangleElement> chain = new Stack<MeshTriangleElement>();
                var hierarchyChain = new List<MeshTriangleElement>();
                // The seed is removed from the tree before the search so that its own rectangle
                // query cannot return it.
                RemoveFromRtree(rTree, [start]);
                chain.Push(start);
                IList<MeshTriangleElement> nearElements, elementsWithSameBorder;
                while (chain.Any())
                {
                    MeshTriangleElement last = chain.Pop();
                    nearElements = GetNearElements(rTree, last);
                    elementsWithSameBorder = GetElementsWithSameBorder(last, nearElements);
                    var finElements = ElementsWithSameNormal(last, elementsWithSameBorder);
                    // Accepted neighbours are pushed here and then removed from both the set and
                    // the tree. A later query therefore cannot return them again, and each one is
                    // added to a group once.
                    AddElementsToCahin(chain, finElements);
                    hierarchyChain.Add(last);
                    RemoveElementsFromSet(hashSet, finElements);
                    RemoveFromRtree(rTree, finElements);
                }

                listOfChains.Add(hierarchyChain);
            }

            return listOfChains;
        }

        private void RemoveFromRtree(RTree<MeshTriangleElement> rTree, IList<MeshTriangleElement> meshTriangleElements)
        {
            foreach (var meshTriangleElement in meshTriangleElements)
            {
                rTree.Delete(meshTriangleElement.Rectangle, meshTriangleElement);
            }
        }

        private void AddElementsToCahin(Stack<MeshTriangleElement> chain, IList<MeshTriangleElement> finElements)
        {
            foreach (var finElement in finElements)
            {
                chain.Push(finElement);
            }
        }

        private void RemoveElementsFromSet(HashSet<MeshTriangleElement> hashSet, IList<MeshTriangleElement> finElements)
        {
            foreach (var finElement in finElements)
            {
                hashSet.Remove(finElement);
            }
        }

        private IList<MeshTriangleElement> ElementsWithSameNormal(MeshTriangleElement element,
            IList<MeshTriangleElement> elementsWithSameBorder)
        {
            // Only neighbours whose NormalOrientation equals this triangle's are kept. Triangles
            // that share an edge but face differently end up in separate groups.
            return elementsWithSameBorder.Where(x => x.NormalOrientation.Equals(element.NormalOrientation)).ToList();
        }

        private IList<MeshTriangleElement> GetElementsWithSameBorder(
            MeshTriangleElement meshTriangleElement,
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
            foreach (var element in meshTriangleElements)
            {
                rTree.Add(element.Rectangle, element);
            }

            return rTree;
        }
    }
}
