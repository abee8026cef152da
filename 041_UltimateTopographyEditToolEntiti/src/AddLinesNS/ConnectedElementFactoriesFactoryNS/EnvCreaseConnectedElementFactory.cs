/*
 * Given a picked element that the mark storage flags as an EnvCrease, builds candidate selection
 * sets: the picked reference alone, then each chain of marked creases that links end to end
 * through it. Create loads all marked creases, finds the one for the picked element, and
 * FindConnectedCurve runs a depth-first search from it, repeatedly asking GetPossibleResults for
 * creases whose endpoint lies near either end of the growing chain. EnvCreaseChain keeps each
 * chain's oriented lines, an R-tree of them and its crease set. Finished chains are deduplicated
 * by crease set before being turned back into Revit references. Create must set the document
 * before the helpers run.
 */
using System;
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
using Rectangle = RTree.Rectangle;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS;

internal class EnvCreaseConnectedElementFactory : IConnectedElementFactory
{
    private readonly ICurrentState _currentState;
    private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
    private readonly IRectangleCreator _rectangleCreator;
    /// <summary>
    /// Document of the current state, refreshed at the start of each Create call and read by
    /// CollectCreases and GetSetOfReferences.
    /// </summary>
    private Document _doc;
    public EnvCreaseConnectedElementFactory(
        ICurrentState currentState,
        IEnvCreaseMarkStorage envCreaseMarkStorage,
        IRectangleCreator rectangleCreator)
    {
        _currentState = currentState;
        _envCreaseMarkStorage = envCreaseMarkStorage;
        _rectangleCreator = rectangleCreator;
    }
    
    public IList<List<Reference>> Create(Reference reference)
    {
        _doc = _currentState.Document;
        
        // Unmarked elements yield no sets at all.
        if(!_envCreaseMarkStorage.IsMarked(_doc.GetElement(reference)))
            return new List<List<Reference>>();
        
        // The first set is the picked reference on its own; connected chains follow it.
        var resultList = new List<IList<Reference>>
        {
            new List<Reference> {reference}
        };

        var envCreases = CollectCreases();
        
        // The picked crease is matched by its main element id; if no collected crease has that id,
        // nothing is returned.
        var mainEnvCrease = envCreases.FirstOrDefault(x => x.GetMainElemId().Equals(reference.ElementId));
        if(mainEnvCrease == null)
            return new List<List<Reference>>();
        
        // The main crease is kept out of the search tree so it cannot be found as a candidate; it
        // enters each chain as the seed instead.
        var envCreasesWithoutMain = envCreases.Except(new List<EnvCrease> { mainEnvCrease }).ToList();
        
        var listOfSets = FindConnectedCurve(mainEnvCrease, envCreasesWithoutMain)
            .Select(GetSetOfReferences)
            .ToList();

        // Each chain set also contains the main crease, since every chain is seeded with it.
        var resultSetList = resultList.Concat(listOfSets).ToList();
        
        

        return resultSetList
            .Select(s => s.ToList())
            .ToList();
    }

    private IList<Reference> GetSetOfReferences(IList<EnvCrease> listOfCreases)
    {
        // Each crease maps to a reference to its main element.
        return listOfCreases.Select(s=> new Reference(_doc.GetElement(s.GetMainElemId()))).ToList();
    }
    
    private IList<IList<EnvCrease>> FindConnectedCurve(EnvCrease mainCrease,
        IList<EnvCrease> creasesList)
    {
        // R-tree of candidate creases for the spatial queries in GetPossibleResults.
        var tree = _rectangleCreator.GetTree(creasesList);
        
        
        // Finished chains bucketed by CalculateHash; a bucket can hold several chains when
        // different crease sets sum to the same value.
        var ends = new Dictionary<int, IList<EnvCreaseChain>>();
        var stack = new Stack<EnvCreaseChain>(); 
        var envLineChain = new EnvCreaseChain();
        // Seed: the main crease in its own orientation.
        var result = new AddResult(End.Start, Direction.Forward, mainCrease);
        envLineChain.AddSet(result);
        
        stack.Push(envLineChain);
        // Depth-first: each popped chain is extended and pushed back until no crease fits at
        // either end.
        while (stack.Any())
        {
            var currentChain = stack.Pop();
            var tmpResults = GetPossibleResults(currentChain, tree);

            if (tmpResults.Any())
            {
                var results1 = tmpResults
                    .Where(x => x.End.Equals(End.Start))
                    .ToList();
                
                var results2 = tmpResults
                    .Where(x => x.End.Equals(End.End))
                    .ToList();

                // The end with more candidates drives branching; on a tie the Start list wins.
                // Example: two Start candidates and one End candidate give two new chains, each
                // with one Start crease and the same End crease.
                var bestResults = results1.Count >= results2.Count ? results1 : results2; 
                
                // Except compares the lists by reference, so this picks the list that was not
                // chosen, which may be empty.
                var safeResults = new List<IList<AddResult>> {results1, results2}
                    .Except(new List<IList<AddResult>>{bestResults})
                    .FirstOrDefault();
                
                foreach (var addResult in bestResults)
                {
                    // Only one end can grow, so each best candidate makes its own branch.
                    if (!safeResults.Any())
                    {
                        // With several best results each branch gets a clone of the chain.
                        var tmpEnvLineChain = (bestResults.Count() == 1) ? currentChain : currentChain.Clone(); 
                        tmpEnvLineChain.AddSet(addResult);
                        stack.Push(tmpEnvLineChain);
                        continue;
                    }

                    // Both ends grow in one step: every best candidate is paired with every
                    // candidate from the other end.
                    foreach (var safeResult in safeResults)
                    {
                        var tmpEnvLineChain = (bestResults.Count() == 1) ? currentChain : currentChain.Clone(); 
                        
                        tmpEnvLineChain.AddSet(addResult);
                        tmpEnvLineChain.AddSet(safeResult);
                        stack.Push(tmpEnvLineChain);
                    }
                    
                    
                }

            }
            else
            {
                // A chain that cannot grow is finished; one holding only the main crease is
                // dropped.
                if (currentChain.GetCreasesCount() >= 2)
                    TryToAddToDictionary(ends, currentChain);
            }
        }

        return ends.SelectMany(s => s.Value.Select(x => x.GetCreases())).ToList();
    }
    
    private IList<AddResult> GetPossibleResults(EnvCreaseChain currentChain, RTree<EnvCrease> tree)
    {
        var toReturn = new List<AddResult>();
        
        // Each End value is tried in turn, reading the chain's first point for Start and its last
        // point otherwise.
        var enums = Enum.GetValues(typeof(End))
            .Cast<End>();

        foreach (var end in enums)
        {
            var point = end.Equals(End.Start)
                ? currentChain.GetFirstPoint()
                : currentChain.GetLastPoint();
            
            // An empty chain has no points, and then no candidates are returned for any end.
            if(point is null)
                return new List<AddResult>();

            // Coarse query with GetRectangle(point, 10); the distance test below narrows the hits
            // to endpoints closer than 6.
            var rectangle1 = _rectangleCreator.GetRectangle(point, 10);
            var collection1 = tree.Intersects(rectangle1);

            // Creases already in the chain are skipped.
            var points = collection1
                .Where(x => currentChain.Contains(x) != true)
                .ToList();
            
            var lineDirections = Enum.GetValues(typeof(Direction))
                .Cast<Direction>();

            foreach (var direction in lineDirections)
            {
                // Which endpoint of the candidate must meet the chain depends on the end it joins
                // and whether it will be reversed; see GetLineIndex.
                var endIndex = GetLineIndex(end, direction);

                var collection2 = points.Where(x => x.Line.GetEndPoint(endIndex).DistanceTo(point) < 6);
                // Rejects lines whose two endpoints both already lie on the chain, such as a
                // crease that would close a loop.
                var collection3 = collection2.Where(x => currentChain.CanBeAdded(x.Line));
                var envCreases = collection3.ToList();
                foreach (var envCrease in envCreases)
                {
                    toReturn.Add(new AddResult(end, direction, envCrease));
                }
            }
        }

        return toReturn;
    }
    
    private void TryToAddToDictionary(Dictionary<int, IList<EnvCreaseChain>> dictionary, EnvCreaseChain currentChain)
    {
        // The hash is the sum of main element ids, so equal crease sets always land in the same
        // bucket.
        var hash = currentChain.CalculateHash();
        if (!dictionary.ContainsKey(hash))
        {
            dictionary.Add(hash, new List<EnvCreaseChain>
            {
                currentChain
            });
            return;
        }
        
        // Containment checked both ways means equal crease sets, so a chain reached again through
        // another branch order is dropped.
        if (dictionary[hash]
            .Any(x => (x.AreSame(currentChain) == true) && (currentChain.AreSame(x) == true))) return;

        dictionary[hash].Add(currentChain);
    }
    
    /// <summary>
    /// Example: adding at Start in Forward orientation needs the candidate's end point (index 1) at
    /// the chain's first point; Reversed needs its start point (index 0), which becomes the end
    /// after CreateReversed. At End it is mirrored: Forward uses index 0, Reversed index 1.
    /// </summary>
    private int GetLineIndex(End endType, Direction direction)
    {
        if (endType == End.Start)
        {
            if (direction == Direction.Forward)
            {
                return 1;
            }
            else if (direction == Direction.Reversed)
            {
                return 0;
            }
                
            return 0;
        }

        if (direction == Direction.Forward)
        {
            return 0;
        }

        if (direction == Direction.Reversed)
        {
            return 1;
        }

        return 0;
    }
    
    private IList<EnvCrease> CollectCreases()
    {
        // Every DirectShape in the document that the storage marks, turned into its crease.
        var toReturn = new FilteredElementCollector(_doc)
            .OfClass(typeof(DirectShape))
            .Where(x => _envCreaseMarkStorage.IsMarked(x))
            .Select(s => _envCreaseMarkStorage.GetCrease(s))
            .ToList();
        return toReturn;
    }
    
    /// <summary>
    /// Ordered run of lines, each oriented so the chain runs from the first line's start point to
    /// the last line's end point, plus an R-tree of those lines for proximity checks and the set of
    /// creases used.
    /// </summary>
    private class EnvCreaseChain
    {
        private IList<Line> _lines = new List<Line>();
        private RTree<Line> _tree = new RTree<Line>();
        private HashSet<EnvCrease> _hashSet = new HashSet<EnvCrease>();
        /// <summary>
        /// Resolved from the IoC container for each chain instance, clones included.
        /// </summary>
        private IRectangleCreator _rectangleCreator = UltimateTopographyEditTool.IoC.IoCContainer.ResolveMain<IRectangleCreator>();
        public EnvCreaseChain Clone()
        {
            // The clone gets its own list, tree and set so branches can grow apart; the Line
            // objects themselves are shared.
            return new EnvCreaseChain
            {
                _lines = _lines.ToList(),
                _tree = CopyTree(_tree),
                _hashSet = _hashSet.ToHashSet(),
            };
        }

        public XYZ GetLastPoint()
        {
            return _lines.LastOrDefault()?.GetEndPoint(1);
        }
        
        public XYZ GetFirstPoint()
        {
            return _lines.FirstOrDefault()?.GetEndPoint(0);
        }
        
        private void AddToEnd(EnvCrease crease, Line line)
        {
            _hashSet.Add(crease);
            _tree.Add(_rectangleCreator.GetRectangle(line), line);
            _lines.Add(line);
        }
        
        private void AddToBeginning(EnvCrease crease, Line line)
        {
            _hashSet.Add(crease);
            _tree.Add(_rectangleCreator.GetRectangle(line), line);
            _lines.Insert(0, line);
        }

        public bool CanBeAdded(Line line)
        {
            // True when at least one of the line's two endpoints is not within 6 of any chain
            // line, so a line lying wholly along the chain is refused.
            return Enumerable.Range(0, 2)
                .Select(line.GetEndPoint)
                .Any(x => IsCloseToCurrentLines(x) == false);
        }

        public bool Contains(EnvCrease envCrease)
        {
            return _hashSet.Contains(envCrease);
        }
        
        private bool IsCloseToCurrentLines(XYZ point)
        {
            // Coarse R-tree hit first, then the distance from the point to its projection on the
            // line must be under 6.
            return _tree.Intersects(_rectangleCreator.GetRectangle(point, 10))
                .Any(x => x.Project(point).XYZPoint.DistanceTo(point) < 6);
        }
        
        private RTree<Line> CopyTree(RTree<Line> tree)
        {
            var toReturn = new RTree<Line>();
            // Querying with the tree's own bounds returns every stored line, which is re-inserted
            // into the new tree.
            foreach (var line in tree.Contains(tree.getBounds()).ToList())
            {
                toReturn.Add(_rectangleCreator.GetRectangle(line), line);
            }

            return toReturn;
        }
        
        public int CalculateHash()
        {
            // Example: creases with main ids 101 and 205 give 306; an empty chain gives 0. The sum
            // is cast to int.
            return _hashSet.Any() != true 
                ? 0 
                : (int)(_hashSet.Sum(s => s.GetMainElemId().Value));
        }
        
        public bool AreSame(EnvCreaseChain chain)
        {
            // True when every crease of the other chain is in this one; it is one-way, so
            // TryToAddToDictionary calls it in both directions.
            return chain._hashSet
                .All(s => _hashSet.Contains(s));
        }
        
        public int GetCreasesCount()
        {
            // Counts lines; each AddSet adds one line.
            return _lines.Count();
        }
        
        public IList<EnvCrease> GetCreases()
        {
            // The order follows the hash set, not the position along the chain.
            return _hashSet.ToList();
        }
        
        public void AddSet(AddResult set)
        {
            // Forward keeps the crease line as stored; otherwise the line is reversed so its
            // direction follows the chain's. Start prepends and End appends.
            if (set.Direction.Equals(Direction.Forward))
            {
                var line = set.EnvCrease.Line;
                if (set.End.Equals(End.Start))
                {
                    AddToBeginning(set.EnvCrease, line);
                }
                else
                {
                    AddToEnd(set.EnvCrease, line);
                }

                return;
            }
            
            {
                var line = ((Curve)set.EnvCrease.Line).CreateReversed() as Line;
                if (set.End.Equals(End.Start))
                {
                    AddToBeginning(set.EnvCrease, line);
                }
                else
                {
                    AddToEnd(set.EnvCrease, line);
                }
            }
        }
    }
    
    /// <summary>
    /// One way to grow a chain: at which end, in which orientation, with which crease.
    /// </summary>
    private class AddResult
    {
        public AddResult(End end, Direction direction, EnvCrease envCrease)
        {
            End = end;
            Direction = direction;
            EnvCrease = envCrease;
        }
        
        public End End { get;}
        public Direction Direction { get;}
        public EnvCrease EnvCrease { get; }
    }
}
