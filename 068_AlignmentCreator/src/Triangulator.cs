/*
 * Holds private state only: a Point2 list, a candidate list, an index list and an IndexPair stack,
 * each created empty, plus predicate constants.
 */
using System.Collections.Generic;

internal sealed class Triangulator
{
    private Tree _tree;

    private readonly RobustPredicateConstants _predicates = new RobustPredicateConstants();

    private readonly List<Point2> _points = new List<Point2>();

    private readonly List<TriangleCandidate> _candidates = new List<TriangleCandidate>();

    private readonly List<int> _indices = new List<int>();

    private readonly Stack<IndexPair> _edgeStack = new Stack<IndexPair>();
}
