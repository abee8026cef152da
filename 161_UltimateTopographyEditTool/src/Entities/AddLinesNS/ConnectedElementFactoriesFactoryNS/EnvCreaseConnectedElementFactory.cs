/*
 * Finds chains of marked environment creases whose lines join end to end with a picked crease, and
 * returns each chain as a list of Revit references. Create takes the document from the current
 * state and collects every DirectShape that the mark storage flags. It then passes the picked
 * crease and the remaining creases to FindConnectedCurve. That method grows EnvCreaseChain objects
 * depth first from both ends, using an R-tree of candidates and GetPossibleResults to find lines
 * whose endpoints lie within 1 unit of a chain end. Each finished chain of two or more creases is
 * kept once per distinct set of creases.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    internal class EnvCreaseConnectedElementFactory : IConnectedElementFactory
    {
        /// <summary>
        /// Ordered, oriented run of crease lines. Each line's end point meets the next line's start
        /// point, so GetFirstPoint and GetLastPoint are the two open ends. The R-tree indexes the
        /// same lines for proximity queries, and the set gives fast membership tests by crease.
        /// </summary>
        private class EnvCreaseChain
        {
            private IList<Line> _lines = new List<Line>();
            private RTree.RTree<Line> _tree = new RTree.RTree<Line>();
            private HashSet<EnvCrease> _hashSet = new HashSet<EnvCrease>();
            private IRectangleCreator _rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();

            /// <summary>
            /// Gives a branch of the search its own list, tree and set, so extending the copy
            /// leaves the original chain untouched. The Line objects themselves are shared between
            /// both chains.
            /// </summary>
            public EnvCreaseChain Clone()
            {
#pragma warning disable CS0618 // Тип или член устарел
                return new EnvCreaseChain
                {
                    _lines = _lines.ToList(),
                    _tree = CopyTree(_tree),
                    _hashSet = _hashSet.ToHashSet(),
                };
#pragma warning restore CS0618 // Тип или член устарел
            }

            /// <summary>
            /// Returns null for an empty chain, and GetPossibleResults treats that null as having
            /// nothing to extend.
            /// </summary>
            public XYZ GetLastPoint()
            {
                var line = _lines.LastOrDefault();
                if (line == null)
                    return null;
                return line.GetEndPoint(1);
            }

            public XYZ GetFirstPoint()
            {
                var line = _lines.FirstOrDefault();
                if (line == null)
                    return null;
                return line.GetEndPoint(0);
            }

            private void AddToEnd(EnvCrease crease, Line line)
            {
                _hashSet.Add(crease);
                _lines.Add(line);
                _tree.Add(_rectangleCreator.GetRectangle(line), line);
            }

            /// <summary>
            /// The line goes to index 0 so that the chain order still runs from its first point to
            /// its last point.
            /// </summary>
            private void AddToBeginning(EnvCrease crease, Line line)
            {
                _hashSet.Add(crease);
                _tree.Add(_rectangleCreator.GetRectangle(line), line);
                _lines.Insert(0, line);
            }

            /// <summary>
            /// True when either endpoint of the line lies within 1 unit of some line already in the
            /// chain. The tree is only a coarse filter; the projected distance decides.
            /// </summary>
            public bool CanBeAdded(Line line)
            {
                return Enumerable.Range(0, 2).Select(line.GetEndPoint).Any(x => IsCloseToCurrentLines(x) == true);
            }

            public bool Contains(EnvCrease envCrease)
            {
                return _hashSet.Contains(envCrease);
            }

            private bool IsCloseToCurrentLines(XYZ point)
            {
                return _tree.Intersects(_rectangleCreator.GetRectangle(point)).Any(x => x.Project(point).XYZPoint.DistanceTo(point) < 1);
            }

            /// <summary>
            /// Rebuilds the index by querying every line inside the old tree's bounds and inserting
            /// each one again with a fresh rectangle.
            /// </summary>
            private RTree.RTree<Line> CopyTree(RTree.RTree<Line> tree)
            {
                var newTree = new RTree.RTree<Line>();
                foreach (var line in tree.Contains(tree.getBounds()).ToList())
                {
                    newTree.Add(_rectangleCreator.GetRectangle(line), line);
                }

                return newTree;
            }


            /// <summary>
            /// Order-independent key for deduplication: the sum of the creases' main element id
            /// values, or 0 when empty. For example, ids 10 and 25 give 35 whatever order they were
            /// added in. Different sets can share a key, which is why AreSame is also checked.
            /// </summary>
            public int CalculateHash()
            {
#pragma warning disable CS0618 // Тип или член устарел
                return _hashSet.Any() ? (int)_hashSet.Sum(s => s.GetMainElemId().Value) : 0;
#pragma warning restore CS0618 // Тип или член устарел
            }

            /// <summary>
            /// Checks only one direction: every crease in the argument is also in this chain.
            /// TryToAddToDictionary calls it both ways to test set equality.
            /// </summary>
            public bool AreSame(EnvCreaseChain chain)
            {
                return chain._hashSet.All(s => _hashSet.Contains(s));
            }

            /// <summary>
            /// Counts lines, which matches the number of creases because each AddSet adds one of
            /// each.
            /// </summary>
            public int GetCreasesCount()
            {
                return _lines.Count();
            }

            /// <summary>
            /// Returned in set order, which is not necessarily the order of the lines along the
            /// chain.
            /// </summary>
            public IList<EnvCrease> GetCreases()
            {
                return _hashSet.ToList();
            }

            /// <summary>
            /// Reverted creases are stored reversed, so the orientation invariant of the chain
            /// holds wherever the line is attached.
            /// </summary>
            public void AddSet(AddResult set)
            {
                var line = set.Direction == Direction.Direct
                ? set.EnvCrease.Line
                : set.EnvCrease.Line.CreateReversed() as Line;

                if (set.End == End.Begin)
                    AddToBeginning(set.EnvCrease, line);
                else
                    AddToEnd(set.EnvCrease, line);
            }




        }

        private readonly ICurrentState _currentState;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        private readonly IRectangleCreator _rectangleCreator;

        private Document _doc;

        /// <summary>
        /// _doc is assigned only in Create, so the private helpers below depend on Create running
        /// first.
        /// </summary>
        public EnvCreaseConnectedElementFactory(ICurrentState currentState, IEnvCreaseMarkStorage envCreaseMarkStorage, IRectangleCreator rectangleCreator)
        {
            _currentState = currentState;
            _rectangleCreator = rectangleCreator;
            _envCreaseMarkStorage = envCreaseMarkStorage;
        }

        /// <summary>
        /// Returns an empty list when the element is not marked or has no matching crease.
        /// Otherwise the first group holds just the picked reference, followed by one group per
        /// connected chain found.
        /// </summary>
        public IList<List<Reference>> Create(Reference reference)
        {
            _doc = _currentState.Document;
#pragma warning disable CS0618 // Тип или член устарел
            if (!_envCreaseMarkStorage.IsMarked(_doc.GetElement(reference)))
#pragma warning restore CS0618 // Тип или член устарел
                return new List<List<Reference>>();

            var listOfRefs = new List<IList<Reference>>
            {
                new List<Reference>{reference}
            };

            var creases = CollectCreases();
#pragma warning disable CS0618 // Тип или член устарел
            var mainCrease = creases.FirstOrDefault(x => x.GetMainElemId().Equals(reference.ElementId));
#pragma warning restore CS0618 // Тип или член устарел
            if (mainCrease == null)
                return new List<List<Reference>>();

            // The picked crease is seeded into the chain directly, so it is left out of the
            // candidate tree.
            var creasesList = creases.Except(new List<EnvCrease> { mainCrease }).ToList();
            var list = FindConnectedCurve(mainCrease, creasesList)
                .Select(GetSetOfReferences).ToList();

            return listOfRefs.Concat(list).Select(s => s.ToList()).ToList();
        }

        private IList<Reference> GetSetOfReferences(IList<EnvCrease> listOfCreases)
        {
            return listOfCreases.Select(s =>
            {
#pragma warning disable CS0618 // Тип или член устарел
                var reference = new Reference(_doc.GetElement(s.GetMainElemId()));
#pragma warning restore CS0618 // Тип или член устарел
                return reference;
            }).ToList();
        }

        /// <summary>
        /// Depth-first search over partial chains. Each chain popped from the stack is either
        /// finished, when no crease can extend it, or replaced by one pushed chain per way of
        /// extending it.
        /// </summary>
        private IList<IList<EnvCrease>> FindConnectedCurve(EnvCrease mainCrease, IList<EnvCrease> creasesList)
        {
#pragma warning disable CS0618 // Тип или член устарел
            Dictionary<int, IList<EnvCreaseChain>> dictionary = new Dictionary<int, IList<EnvCreaseChain>>();
            var tree = _rectangleCreator.GetTree(creasesList);

            Stack<EnvCreaseChain> stack = new Stack<EnvCreaseChain>();
            EnvCreaseChain newChain = new EnvCreaseChain();
            AddResult result = new AddResult(End.Begin, Direction.Direct, mainCrease);

            newChain.AddSet(result);
            stack.Push(newChain);

            while (stack.Any())
            {
                var chain = stack.Pop();

                var possibleResults = GetPossibleResults(chain, tree);
                if (!possibleResults.Any())
                {
                    // A chain of one crease means nothing connects to the picked crease, so it
                    // yields no group.
                    if (chain.GetCreasesCount() < 2)
                        continue;

                    TryToAddToDictionary(dictionary, chain);
                    continue;
                }

                var listWithBeginResults = possibleResults.Where(x => x.End.Equals(End.Begin)).ToList();
                var listWithEndResults = possibleResults.Where(x => x.End.Equals(End.End)).ToList();

                // The end with more candidates is branched over, and ties go to the begin side.
                // Each candidate on the other end is paired with each candidate here, so both ends
                // grow in one step.
                var listOfRes = listWithBeginResults.Count >= listWithEndResults.Count
                    ? listWithBeginResults
                    : listWithEndResults;

                var specificElement = new List<IList<AddResult>>
                {
                    listWithBeginResults,
                    listWithEndResults
                }.Except(new List<IList<AddResult>> { listOfRes }).FirstOrDefault();

                foreach (var addResult in listOfRes)
                {
                    if (!specificElement.Any())
                    {
                        // With one candidate and nothing at the other end, the popped chain is
                        // extended in place, because no sibling branch needs the unmodified
                        // version.
                        var newCurrentChain = listOfRes.Count == 1 ? chain : chain.Clone();
                        newCurrentChain.AddSet(addResult);
                        stack.Push(newCurrentChain);
                        continue;
                    }

                    foreach (var variativeResult in specificElement)
                    {
                        var newCurrentChain = listOfRes.Count == 1 ? chain : chain.Clone();

                        newCurrentChain.AddSet(variativeResult);
                        newCurrentChain.AddSet(addResult);
                        stack.Push(newCurrentChain);
                    }
                }
            }

            return dictionary.SelectMany(s => s.Value.Select(x => x.GetCreases())).ToList();
#pragma warning restore CS0618 // Тип или член устарел
        }

        /// <summary>
        /// Lists every crease that could extend either end of the chain, with the side it attaches
        /// to and whether it must be reversed. Creases already in the chain are excluded, so the
        /// search cannot loop back over a crease.
        /// </summary>
        private IList<AddResult> GetPossibleResults(EnvCreaseChain currentChain, RTree.RTree<EnvCrease> tree)
        {
            List<AddResult> result = new List<AddResult>();

            foreach (var end in Enum.GetValues(typeof(End)).Cast<End>())
            {
                var point = end.Equals(End.Begin) ? currentChain.GetFirstPoint() : currentChain.GetLastPoint();
                if (point == null)
                {
                    return new List<AddResult>();
                }

                var rectangle = _rectangleCreator.GetRectangle(point);
                var list = tree.Intersects(rectangle).Where(x => currentChain.Contains(x) != true).ToList();

                foreach (var direction in Enum.GetValues(typeof(Direction)).Cast<Direction>())
                {
                    var endIndex = GetLineIndex(end, direction);

                    // The endpoint picked by GetLineIndex must lie within 1 unit of the chain end.
                    // That endpoint is the one that ends up touching the chain after any reversal
                    // in AddSet.
                    var currentElements = list.Where(x => x.Line.GetEndPoint(endIndex).DistanceTo(point) < 1)
                        .Where(x => currentChain.CanBeAdded(x.Line)).ToList();

                    foreach (var crease in currentElements)
                    {
                        result.Add(new AddResult(end, direction, crease));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps a chain only if no stored chain with the same hash holds exactly the same creases.
        /// This collapses chains that several search paths reach in different orders.
        /// </summary>
        private void TryToAddToDictionary(Dictionary<int, IList<EnvCreaseChain>> dictionary, EnvCreaseChain currentChain)
        {
            var hash = currentChain.CalculateHash();

            if (!dictionary.ContainsKey(hash))
            {
                dictionary.Add(hash, new List<EnvCreaseChain> { currentChain });
                return;
            }

            if (dictionary[hash].Any(x => x.AreSame(currentChain) && currentChain.AreSame(x)))
                return;

            dictionary[hash].Add(currentChain);
        }

        /// <summary>
        /// Picks which endpoint of a candidate line must touch the chain end. At the begin side, a
        /// direct line must end there (index 1), and a reverted line must start there (index 0). At
        /// the end side, a direct line must start there (index 0), and a reverted line must end
        /// there (index 1).
        /// </summary>
        private int GetLineIndex(End endType, Direction direction)
        {
            if (endType == End.Begin)
            {
                if (direction == Direction.Direct)
                    return 1;
                if (direction == Direction.Reverted)
                    return 0;
            }
            if (direction == Direction.Direct)
                return 0;
            if (direction == Direction.Reverted)
                return 1;
#pragma warning disable CS0162 // Обнаружен недостижимый код

            return 0;

#pragma warning restore CS0162 // Обнаружен недостижимый код
        }

        /// <summary>
        /// Each marked DirectShape in the document is turned into an EnvCrease by the mark storage.
        /// </summary>
        private IList<EnvCrease> CollectCreases()
        {
            return new FilteredElementCollector(_doc)
                    .OfClass(typeof(DirectShape))
                    .Where(x => _envCreaseMarkStorage.IsMarked(x))
                    .Select(s => _envCreaseMarkStorage.GetCrease(s)).ToList();
        }

        /// <summary>
        /// One candidate extension: which chain end it attaches to, whether its line is used as is
        /// or reversed, and the crease itself.
        /// </summary>
        private class AddResult
        {
            public AddResult(End end, Direction direction, EnvCrease envCrease)
            {
                End = end;
                Direction = direction;
                EnvCrease = envCrease;
            }

            public End End { get; }

            public Direction Direction { get; }

            public EnvCrease EnvCrease { get; }
        }
    }
}
