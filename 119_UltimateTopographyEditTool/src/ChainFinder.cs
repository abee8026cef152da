/*
 * Starting from one pre-selected slopeline DirectShape, finds the chains of other slopelines in
 * the document that join it end to end and returns each chain as a list of references, led by a
 * list holding only the pre-selected line. The other slopelines go into an R-tree, and chains grow
 * depth-first from a stack: each popped LineChain asks GetConnectedLinesOfChain for lines meeting
 * its first or last point within 0.001, and each way of extending it is pushed back. A chain that
 * can grow no further is stored through AddChain if it has at least two segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ChainFinder : IReferenceGroup
{
    private readonly IToolContext _toolContext ;
    private readonly IElementDataWriter _slopelineValidation;
    private readonly ISpatialIndexer _spot2DEditor;

    /// <summary>
    /// Set at the start of CreateSlopelinesFromPreSelectedReference; GetAllPolyLinesDirectShape and
    /// GetRef read it, so they depend on that call having run first.
    /// </summary>
    private Document _doc;

    public ChainFinder( IToolContext toolContext, IElementDataWriter slopelineValidation, ISpatialIndexer spot2DEditor )
    {
        _toolContext = toolContext;
        _slopelineValidation = slopelineValidation;
        _spot2DEditor = spot2DEditor ;
    }

    public IList<List<Reference>> CreateSlopelinesFromPreSelectedReference( Reference preSelected )
    {
        _doc = _toolContext.Document;
        if (!_slopelineValidation.IsSlopelineDirectShape( _doc.GetElement( preSelected )))
        {
            return new List<List<Reference>>();
        }

        var allSlopelines = new List<IList<Reference>>()
        {
            new List<Reference>() { preSelected }
        };
        var allObjs = GetAllPolyLinesDirectShape();
        // A miss here still returns an empty result, even though the element check above passed.
        var preSelectedPolyline = allObjs.FirstOrDefault( x => x.Reference.Equals( preSelected ) );
        if (preSelectedPolyline == null)
        {
            return new List<List<Reference>>();
        }

        // The pre-selected line is left out of the index so it is never offered as its own
        // neighbour.
        var restPolylines = allObjs.Except( new List<CreaseLine>() { preSelectedPolyline } ).ToList();
        var restRefsList =  this.BuildPolyLineChain( preSelectedPolyline, restPolylines ).Select( this.GetRefs ).ToList();

        var res = allSlopelines.Concat( restRefsList ).Select( x => x.ToList() ).ToList();
        return res ;
    }

    private IList<Reference> GetRefs( IList<CreaseLine> polylines )
    {
        return polylines.Select( GetRef ).ToList();
    }

    private IList<IList<CreaseLine>> BuildPolyLineChain( CreaseLine preSelectedLine, IList<CreaseLine> restPolylines )
    {
         RTree.RTree<CreaseLine> rtree = this._spot2DEditor.CreateBounds( restPolylines );

         // Keyed by the sum of each chain's element ids, so AddChain compares a new chain only
         // with chains that have the same sum.
         var lineChains = new Dictionary<int, IList<LineChain>>();

         Stack<LineChain> stack = new Stack<LineChain>();
         // Forward keeps the pre-selected line unreversed; on an empty chain the chosen end makes
         // no difference.
         var initialChain = new LineChain( this._spot2DEditor ) ;
         var firstStartData = new ChainLink( End.Start, Direction.Forward, preSelectedLine ) ;
         initialChain.Append( firstStartData) ;
         stack.Push( initialChain );

         while (stack.Any())
         {
             var chain = stack.Pop();
             IList<ChainLink> res = this.GetConnectedLinesOfChain( chain, rtree ) ;
             if (!res.Any())
             {
                 // A chain holding only the pre-selected line is never stored.
                 if (chain.GetSegmentCount() >= 2)
                 {
                     this.AddChain( lineChains, chain );
                 }

                 continue ;
             }

             var forwardDatas = res.Where( d => d.GetDirection().Equals( Direction.Forward ) ).ToList() ;
             var backwardDatas = res.Where( d => d.GetDirection().Equals( Direction.Backward ) ).ToList() ;

             // The orientation group with more links is chosen, with Forward winning a tie; for
             // example, 2 forward links and 1 backward link give two chains, each taking one
             // forward link plus the backward one.
             var chosenDatas =  forwardDatas.Count >=  backwardDatas.Count ? forwardDatas : backwardDatas ;
             // Except compares the two lists by reference, so this yields the group that was not
             // chosen.
             var restDatas =  new List<IList<ChainLink>>(){ forwardDatas, backwardDatas }.Except( new List<IList<ChainLink>>() { chosenDatas } ).FirstOrDefault();

             foreach (var chosenData in  chosenDatas)
             {
                 if (!restDatas.Any())
                 {
                     // With exactly one chosen link, the popped chain is extended in place;
                     // otherwise each branch gets a clone so the branches do not share lines.
                     var resChain = chosenDatas.Count == 1 ? chain : chain.Clone() ;
                     resChain.Append( chosenData ) ;
                     stack.Push( resChain );

                     continue ;
                 }

                 // When links of both orientations exist, each pairing of a chosen link with an
                 // other-group link is appended in one step, so 2 chosen and 3 others push six
                 // chains.
                 foreach (var restData in restDatas)
                 {
                     var resChain = chosenDatas.Count == 1 ? chain : chain.Clone() ;
                     resChain.Append( chosenData ) ;
                     resChain.Append( restData ) ;
                     stack.Push( resChain );
                 }
             }
         }

         // Each stored chain is returned as its element set, not as its ordered lines.
         return lineChains.SelectMany( x => x.Value.Select( c => c.GetElements() ) ).ToList() ;
    }

    /// <summary>
    /// Builds one ChainLink for every line that meets either chain end with the endpoint
    /// GetValueAtPoint picks, is not yet in the chain, and still has an end not touching the chain.
    /// </summary>
    private IList<ChainLink> GetConnectedLinesOfChain( LineChain chain, RTree.RTree<CreaseLine> rtree )
    {
        var reses = new List<ChainLink>();
        foreach (var end in Enum.GetValues( typeof( End ) ).Cast<End>())
        {
            var endPoint = end.Equals( End.Start ) ? chain.GetFirstPoint() : chain.GetLastPoint();
            // Only an empty chain has no end point, and it yields no links.
            if (endPoint == null)
            {
                return new List<ChainLink>() ;
            }

            RTree.Rectangle bound = this._spot2DEditor.CreateBounds( endPoint, 0.001 );
            var lines = rtree.Intersects( bound );

            Func<CreaseLine, bool> func = l => !chain.ContainsElement( l );
            var notSameLines = lines.Where( func ).ToList() ;
            foreach (var dir in Enum.GetValues( typeof( Direction ) ).Cast<Direction>())
            {
                var toVerifyPoint = GetValueAtPoint( end, dir);
                // At the first point, a forward line must end there and a backward line must start
                // there; at the last point it is the opposite. After Append reverses backward
                // lines, each new segment therefore meets the chain head to tail. HasOpenEnd then
                // rejects any line whose two ends both touch the chain.
                var validLines = notSameLines.Where( x => x.GetSourceLine().GetEndPoint( toVerifyPoint ).DistanceTo(endPoint) <  0.001)
                    .Where( l => chain.HasOpenEnd( l.GetSourceLine() ) )
                    .ToList() ;
                foreach (var line in validLines)
                {
                    var data = new ChainLink( end, dir, line );
                    reses.Add( data );
                }
            }
        }

        return reses;
    }

    private void AddChain( Dictionary<int, IList<LineChain>> chainGroups, LineChain chain )
    {
        int sum = chain.GetElementIdSum();
        if (!chainGroups.ContainsKey( sum ))
        {
            chainGroups.Add( sum, new List<LineChain>() { chain } );
            return;
        }

        // IsSubsetOf is true when every element of its argument is in the receiver, so the new
        // chain is dropped if a stored chain already holds all its elements; chains with an equal
        // sum but different elements are both kept.
        if (chainGroups[ sum ].Any( c => c.IsSubsetOf( chain ) ))
        {
            return;
        }

        chainGroups[ sum ].Add( chain );
    }

    /// <summary>
    /// Start with Forward gives 1, and End with Backward gives 1; every other combination gives 0.
    /// </summary>
    private int GetValueAtPoint( End end, Direction direction )
    {
        if (end.Equals( End.Start ) )
        {
            return direction.Equals( Direction.Forward ) ? 1 : 0 ;
        }

        if (end.Equals( End.End ))
        {
            return direction.Equals( Direction.Backward ) ? 1 : 0 ;
        }

        return 0 ;
    }

    private IList<CreaseLine> GetAllPolyLinesDirectShape()
    {
        return new FilteredElementCollector( _doc )
            .OfClass( typeof( DirectShape ) )
            .Where( IsSlopeLine )
            .Select( CastandSelect ).ToList();
    }

    private Reference GetRef(CreaseLine p)
    {
        // A fresh Reference to the whole element, looked up by id in _doc.
        return new Reference( _doc.GetElement( p.GetId() ) ) ;
    }

    private bool IsSlopeLine( Element e )
    {
        return _slopelineValidation.IsSlopelineDirectShape( e ) ;
    }

    private CreaseLine CastandSelect( Element e )
    {
        return (CreaseLine)e;
    }

    /// <summary>
    /// One candidate chain. Its ordered lines, its R-tree over those lines and its element set are
    /// kept in step by the two add methods.
    /// </summary>
    private sealed class LineChain
    {
        private IList<Line> _lines = new List<Line>();
        private RTree.RTree<Line> _lineRtree = new RTree.RTree<Line>();
        private HashSet<CreaseLine> _ids = new HashSet<CreaseLine>();
        private ISpatialIndexer _spot2DEditor;

        public LineChain( ISpatialIndexer spot2DEditor )
        {
            _spot2DEditor = spot2DEditor;
        }

        /// <summary>
        /// Copies the lines, the ids, the spatial index and the indexer.
        /// </summary>
        public LineChain Clone()
        {
            return new LineChain( _spot2DEditor )
            {
                _lines = _lines.ToList(),
                _lineRtree = BuildLineRTree( _lineRtree ),
                _ids = _ids.ToHashSet(),
            } ;
        }

        public XYZ GetLastPoint()
        {
            return _lines.LastOrDefault()?.GetEndPoint( 1 );
        }

        public XYZ GetFirstPoint()
        {
            return _lines.FirstOrDefault()?.GetEndPoint( 0 );
        }

        private void AddLineBefore( CreaseLine element, Line line )
        {
            this._ids.Add( element );
            this._lines.Add( line );
            _lineRtree.Add( _spot2DEditor.CreateBounds( line, null ), line );
        }

        private void AddLineAfter( CreaseLine element, Line line )
        {
            this._ids.Add( element );
            this._lines.Insert( 0, line );
            _lineRtree.Add( _spot2DEditor.CreateBounds( line, null ), line );
        }

        public bool HasOpenEnd( Line curve )
        {
            var points = Enumerable.Range( 0, 2 ).Select( curve.GetEndPoint );

            // True when at least one endpoint of the curve lies farther than 0.001 from every
            // endpoint of the chain's lines.
            return points.Any( p => !HasCurveEndPoint( p ) ) ;
        }

        public bool ContainsElement( CreaseLine element )
        {
            return _ids.Contains( element ) ;
        }

        private bool HasCurveEndPoint( XYZ point )
        {
            var endPointBound = _spot2DEditor.CreateBounds( point, 0.001 ) ;
            var checkedLines = _lineRtree.Intersects( endPointBound ) ;

            // The box query only narrows the candidates; the exact distance is checked here.
            return checkedLines.Any( l => l.GetEndPoint( 0 ).DistanceTo( point ) < 0.001 ||
                                                    l.GetEndPoint( 1 ).DistanceTo( point ) < 0.001) ;
        }

        private RTree.RTree<Line> BuildLineRTree( RTree.RTree<Line> rtree )
        {
            var restResult = new RTree.RTree<Line>();
            foreach (var curve in rtree.Contains( rtree.getBounds() ).ToList())
            {
                restResult.Add( this._spot2DEditor.CreateBounds( curve, null ), curve );
            }

            return restResult;
        }

        public int GetElementIdSum()
        {
            if (!this._ids.Any())
            {
                return 0 ;
            }

            // For example, ids 100 and 205 give 305; the sum is narrowed to int.
            return (int)(this._ids.Sum( x => x.GetId().Value )) ;
        }

        public bool IsSubsetOf( LineChain chain )
        {
            return chain._ids.All( this.ContainsElement );
        }

        public int GetSegmentCount()
        {
            return this._lines.Count();
        }

        public IList<CreaseLine> GetElements()
        {
            return this._ids.ToList() ;
        }

        public void Append( ChainLink startData )
        {
            var curve = (startData.GetDirection().Equals( Direction.Forward )
                ? startData.GetLine().GetSourceLine()
                : startData.GetLine().GetSourceLine().CreateReversed()) as Line ;
            if (startData.GetEnd().Equals( End.Start ))
            {
                this.AddLineAfter(startData.GetLine(), curve );
                return;
            }

            this.AddLineBefore(startData.GetLine(), curve );
        }
    }

    private sealed class ChainLink
    {
        private readonly End _end;
        private readonly Direction _direction;
        private readonly CreaseLine _line;

        public ChainLink( End end, Direction direction, CreaseLine line )
        {
            _end = end;
            _direction = direction;
            _line = line;
        }

        public End GetEnd()
        {
            return _end;
        }

        public Direction GetDirection()
        {
            return _direction;
        }

        public CreaseLine GetLine()
        {
            return _line;
        }
    }
}
