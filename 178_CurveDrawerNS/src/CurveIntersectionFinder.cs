/*
 * Finds chains of curves joined end to end, starting from a referenced curve. ReadChains indexes
 * every managed curve in an R-tree, then walks depth first from the curve's first end and again
 * from its second end. A walk adds its chain to the results once it cannot extend it or the 1000
 * ms budget has passed. Combs then merges the chains from the two sides.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveIntersectionFinder : ICurveChainReader
{
    private readonly IDirectShapeManager _directShapeManager;
    private RTree.RTree<Curve>? _curveTree;
    private readonly IRTreeBuilder _treeBuilder;

    public IList<IList<Curve>> ReadChains( Document doc, Reference rf, bool isLookForChainOfArcs )
    {
        var res = new List<IList<Curve>>();
        var curve = _directShapeManager.FindCurve( rf );
        res.Add( new List<Curve> { curve } );

        if( ! isLookForChainOfArcs || CurveExtensions.IsClosedCurve( curve ) )
            return res;

        var sw = Stopwatch.StartNew();
        var curveTree = GetCurves( doc );
        KeepLookingForArcs( curve, curveTree, res.First(), res, new List<Curve>(), ChainEnd.FirstEnd, sw );
        sw.Stop();

        var firstFinds = res.ToList();

        // The reset lets the second search start again from the curve alone; index 0 of each find
        // list is that starting list.
        res = new List<IList<Curve>> { new List<Curve> { curve } };

        sw = Stopwatch.StartNew();
        KeepLookingForArcs( curve, curveTree, res.First(), res, new List<Curve>(), ChainEnd.SecondEnd, sw );
        sw.Stop();

        var secondFinds = res.ToList();

        return Combs( doc, firstFinds, secondFinds );
    }

    private IList<IList<Curve>> Combs( Document doc, List<IList<Curve>> firstFinds,
        List<IList<Curve>> secondFinds )
    {
        var comb = new List<IList<Curve>>();
        var frstCount = 0;
        var scndCount = 0;
        var maxCount = 0;

        // Pairs one chain from each side, max(count) times. After wrapping, a side with more than
        // one entry restarts at 1, so the curve-only list at 0 is used only once. With 3 and 2
        // finds the pairs are (0,0), (1,1), (2,1).
        while( maxCount < System.Math.Max( firstFinds.Count, secondFinds.Count ) )
        {
            var combCurves = firstFinds[ frstCount ]
                .Concat( secondFinds[ scndCount ] )
                .Distinct()
                .ToList();

            comb.Add( combCurves );

            frstCount = frstCount == firstFinds.Count - 1 ? 0 : frstCount + 1;
            if( frstCount == 0 && firstFinds.Count > 1 )
                frstCount = 1;
            scndCount = scndCount == secondFinds.Count - 1 ? 0 : scndCount + 1;
            if( scndCount == 0 && secondFinds.Count > 1 )
                scndCount = 1;

            maxCount++;
        }

        // When either side has more than two chains, one more list joins every curve from both
        // sides.
        if( firstFinds.Count > 2 || secondFinds.Count > 2 )
            comb.Add( firstFinds.SelectMany( x => x )
                .Concat( secondFinds.SelectMany( x => x ) )
                .Distinct()
                .ToList() );

        return comb;
    }

    private RTree.RTree<Curve> GetCurves( Document doc )
    {
        var curves = _directShapeManager.GetAllCurves();
        var res = _treeBuilder.BuildIndex( curves, 0.001 );
        return res;
    }


    private void KeepLookingForArcs(
        Curve curve,
        RTree.RTree<Curve> tree,
        IList<Curve> foundCurves,
        List<IList<Curve>> finds,
        List<Curve> nonDirectlyAddedCurves,
        ChainEnd type,
        Stopwatch sw )
    {
        // Curves already in this chain, or among the parent's candidates, are excluded, which
        // keeps sibling branches from taking up each other's first curves.
        var touchingCurves = ConvertToIndices( type )
            .SelectMany( end => ListCurvesTouching( curve, end, tree ) )
            .Where( x => ! foundCurves.Contains( x ) )
            .Where( x => ! nonDirectlyAddedCurves.Contains( x ) )
            .ToList();

        if( ! touchingCurves.Any() || sw.ElapsedMilliseconds > 1000 )
        {
            finds.Add( foundCurves );
            return;
        }

        var totalNotAddedCurves = touchingCurves.ToList();

        foreach( var smbl in touchingCurves )
        {
            var sklFoundCurves = foundCurves.Append( smbl ).ToList();

            // Each curve after the first is searched at both ends, since the end that joins the
            // chain is not tracked.
            KeepLookingForArcs( smbl, tree, sklFoundCurves, finds, totalNotAddedCurves,
                ChainEnd.BothEnds, sw );
        }
    }


    private IList<Curve> ListCurvesTouching( Curve curve, int end, RTree.RTree<Curve> curveTree )
    {
        var pt = curve.GetEndPoint( end );
        var bBoxPt = _treeBuilder.BuildIndex( pt, 0.001, false );

        // The tree narrows the search to curves near pt; the end point test keeps only curves that
        // start or end there, and the curve itself is dropped by reference.
        var touchingCurves = curveTree.Intersects( bBoxPt )
            .Where( x => x.GetEndPoint( 0 ).IsAlmostEqualTo( pt ) || x.GetEndPoint( 1 ).IsAlmostEqualTo( pt ) )
            .Where( x => ! ReferenceEquals( x, curve ) )
            .ToList();

        return touchingCurves;
    }

    private IEnumerable<int> ConvertToIndices( ChainEnd type )
    {
        return type switch
        {
            ChainEnd.FirstEnd  => Enumerable.Range( 0, 1 ),
            ChainEnd.SecondEnd => Enumerable.Range( 1, 1 ),
            ChainEnd.BothEnds  => Enumerable.Range( 0, 2 ),
            _ => throw new System.ArgumentOutOfRangeException( nameof( type ), type, null ),
        };
    }
}
