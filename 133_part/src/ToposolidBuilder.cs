/*
 * Builds a terrain element for an alignment's reference surface inside one transaction group. It
 * gathers surface points, then builds a TopographySurface by trying three strategies in order:
 * facet sets cut by the contour loops, a constrained polymesh from the contours, and a
 * retriangulated g3 mesh of the points. Each later strategy runs only if the previous one gave no
 * valid object. When the version number is at least 2024, it asks the user for a level and type
 * and converts that surface into a Toposolid. Each helper opens its own Transaction only when the
 * document isn't already modifiable and commits it only if started, so helpers work inside or
 * outside an outer transaction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Storages;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using g3;

internal static class ToposolidBuilder
{
    /// <summary>
    /// Creates the alignment wrapper from the selection and rebuilds its cross-section geometry. It
    /// stops before any transaction when fewer than three points are available, since no surface
    /// can be triangulated from fewer.
    /// </summary>
    public static void Execute( Document doc, object selection )
    {
        try
        {
            // Subscribed before the document is touched and removed in finally, so the handler
            // stays attached for exactly this call, early returns and caught exceptions included.
            doc.Application.FailuresProcessing += FailureEventHandlers.OnFailuresProcessing;

            var alignment = new EnvAlignment( selection );
            alignment.RebuildCrossSectionGeometry( false );

            var safePoints = GetSafePoints( alignment );
            if( safePoints.Count < 3 ) return;

            var referenceSurfaceContour = AlignmentStorage.GetReferenceSurfaceContours( doc, alignment );

            // The group lets every inner transaction be undone together on cancel or toposolid
            // failure, or merged into one undo step by Assimilate.
            using( var transactionGroup = new TransactionGroup( doc ) )
            {
                transactionGroup.Start( Localizer.Translate( StringTable.Get( -923251075 ) ) );

                // The surface is built before the dialog appears, so a cancel must roll back the
                // group to remove it again.
                var safeTopographySurface = GetSafeTopographySurface( doc, alignment, safePoints, referenceSurfaceContour );

                // Below 2024 the TopographySurface itself is the result, and the group is
                // assimilated without asking anything.
                if( RevitVersionInfo.Version >= 2024 )
                {
                    var toposolidOptions = new ToposolidOptionsWindow( doc );
                    toposolidOptions.ShowDialog();

                    Level toposolidLevel = null;
                    ElementType toposolidType = null;

                    if( toposolidOptions.IsOk )
                    {
                        try
                        {
                            // If either getter throws, that variable stays null and the validity
                            // check below rolls the group back.
                            toposolidLevel = toposolidOptions.GetSelectedLevel();
                            toposolidType = toposolidOptions.GetSelectedToposolidType();
                        }
                        catch( Exception )
                        {
                            { }
                        }
                    }
                    else
                    {
                        transactionGroup.RollBack();
                        return;
                    }

                    // A null level or type makes the null-conditional yield null, and "?? true"
                    // turns that into a rollback, as does an element that is no longer valid.
                    if( ( !toposolidLevel?.IsValidObject ?? true ) || ( !toposolidType?.IsValidObject ?? true ) )
                    {
                        transactionGroup.RollBack();
                        return;
                    }

                    var toposolidCreationSucceeded = CreateToposolidFromTopographySurface( doc, toposolidType, toposolidLevel, safeTopographySurface, safePoints, referenceSurfaceContour );

                    if( !toposolidCreationSucceeded )
                    {
                        transactionGroup.RollBack();
                        return;
                    }
                }

                transactionGroup.Assimilate();
            }
        }
        catch( Exception )
        {
            { }
        }
        finally
        {
            doc.Application.FailuresProcessing -= FailureEventHandlers.OnFailuresProcessing;
        }
    }

    /// <summary>
    /// Prefers points stored for the alignment's element and returns them only when there are more
    /// than three, so a stored set of exactly three is still recomputed from the alignment. On an
    /// exception the list last assigned is returned, which starts as an empty list that makes
    /// Execute stop.
    /// </summary>
    private static List<XYZ> GetSafePoints( EnvAlignment alignment )
    {
        var safePoints = new List<XYZ>();

        try
        {
            var instance = alignment?.Instance;
            var envAlignment = instance == null ? null : AlignmentFactory.Element( instance );
            safePoints = AlignmentStorage.GetMatchReferenceSurfacePoints( envAlignment );

            if( safePoints.Count > 3 )
            {
                return safePoints;
            }

            safePoints = AlignmentStorage.CalculateReferenceSurfacePoints( alignment );
        }
        catch( Exception )
        {
            { }
        }

        return safePoints;
    }

    /// <summary>
    /// The two contour-based strategies are tried only when at least one contour loop exists, while
    /// the DMesh3 strategy runs whenever nothing valid was produced. The points are stored on a
    /// valid result through AlignmentStorage.
    /// </summary>
    private static TopographySurface GetSafeTopographySurface( Document doc, EnvAlignment alignment, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContour )
    {
        if( safePoints.Count < 3 ) return null;

        var transaction = new Transaction( doc );

        if( !doc.IsModifiable )
        {
            transaction.Start( StringTable.Get( -923251056 ) );
        }

        TopographySurface topographySurface = null;

        try
        {
            if( referenceSurfaceContour.Any() )
            {
                topographySurface = CreateFromFacetSets( doc, alignment, safePoints, referenceSurfaceContour );
            }

            if( !( topographySurface?.IsValidObject ?? false ) && referenceSurfaceContour.Any() )
            {
                topographySurface = CreateFromPolymesh( doc, alignment, safePoints, referenceSurfaceContour );
            }

            if( !( topographySurface?.IsValidObject ?? false ) )
            {
                topographySurface = CreateFromDMesh3( doc, alignment, safePoints, referenceSurfaceContour );
            }

            if( topographySurface?.IsValidObject ?? false )
            {
                AlignmentStorage.SetMatchReferenceSurfacePoints( topographySurface, safePoints );
            }

            // From 2024 the surface is hidden in open views, since it serves as the source for the
            // Toposolid.
            if( RevitVersionInfo.Version >= 2024 ) new UIDocument( doc ).HideElementsOnOpenedViews( new List<Element> { topographySurface } );
        }
        catch
        {
            { }
        }

        // Commits only a transaction this method started; inside an outer transaction nothing is
        // started or committed here.
        if( transaction.HasStarted() ) { transaction.Commit(); }

        return topographySurface;
    }

    /// <summary>
    /// Lets Revit triangulate safePoints through a temporary surface and converts that mesh to a g3
    /// DMesh3. It then drops degenerate triangles and rebuilds a deduplicated vertex list and facet
    /// list for the final surface. It returns null early if the alignment's element is missing or
    /// invalid, or if no mesh could be produced.
    /// </summary>
    private static TopographySurface CreateFromDMesh3( Document doc, EnvAlignment alignment, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContours )
    {
        var instance = alignment?.Instance;
        if( !( instance != null && ( AlignmentFactory.Element( instance )?.IsValidObject ?? false ) ) ) return null;

        DMesh3 dMesh3 = null;

        #region Local Functions

        // The local function captures the dMesh3 variable, so it reads whichever mesh the variable
        // holds at call time, including the fallback mesh assigned below.
        List<Vector3d> GetTriangle( int triangleId ) => dMesh3.GetTriangle( triangleId ).array.Select( a => dMesh3.GetVertex( a ) ).ToList();

        #endregion

        #region Create Triangulation 

        var transaction = new Transaction( doc );

        if( !doc.IsModifiable )
        {
            transaction.Start( StringTable.Get( -923251013 ) );
        }

        try
        {
            // The temporary surface exists only for its triangulation. Regeneration is needed
            // before its geometry contains the mesh, and it is deleted right afterwards in the
            // same transaction.
            var tempSurface = TopographySurface.Create( doc, safePoints );

            doc.Regenerate();

            var mesh = tempSurface?.get_Geometry( new Options { ComputeReferences = true, IncludeNonVisibleObjects = true } )?.FirstOrDefault( a => a is Autodesk.Revit.DB.Mesh ) as Autodesk.Revit.DB.Mesh;

            if( mesh != null )
            {
                dMesh3 = MeshConverter.ToDMesh3( mesh );
            }

            doc.Delete( tempSurface.Id );
        }
        catch( Exception )
        {
            { }
        }

        if( transaction.HasStarted() ) { transaction.Commit(); }

        // When Revit's mesh could not be read, the points are triangulated directly by
        // GeometryConverter.
        if( dMesh3 is null )
        {
            dMesh3 = GeometryConverter.ToDMesh3( new PointList( safePoints ) );
        }

        if( dMesh3 is null ) return null;

        #endregion

        #region Prepare DMesh3

        // With no extracted contour items, the method gives up before any surface is created.
        var contourPoints = ContourExtractor.Extract( alignment.ReferenceSurfaceGeometry );

        if( !ContourValidator.HasItems( contourPoints ) ) return null;

        var removeTriangleCache = new ConcurrentBag<int>();
        var triangleIndicesList = dMesh3.TriangleIndices().ToList();

        // Triangles are tested in parallel and collected in a ConcurrentBag because the body runs
        // on several threads. They are removed afterwards, sequentially, so the mesh is never
        // edited while other threads read it. A triangle is degenerate when rounding to
        // GeometrySettings.RoundValue maps two of its corners to the same key.
        Parallel.For( 0, triangleIndicesList.Count, index =>
        {
            var pointKeys = GetTriangle( triangleIndicesList[index] ).Select( a => GeometryConverter.ToKey( GeometryConverter.Round( a, GeometrySettings.RoundValue ) ) );

            if( pointKeys.Distinct().Count() < 3 )
            {
                removeTriangleCache.Add( triangleIndicesList[index] );
            }
        } );

        foreach( var triangleIndex in removeTriangleCache )
        {
            dMesh3.RemoveTriangle( triangleIndex, true, false );
        }

        #endregion

        #region Collections FaceSet

        // Each rounded key gets a consecutive index in first-seen order; triangles A-B-C then
        // B-C-D give A=0, B=1, C=2, D=3. The per-facet HashSet drops repeated keys, so only
        // triangles with three distinct rounded corners become facets.
        var vertexIndex = new Dictionary<string, int>();
        var facetIndices = new List<HashSet<string>>();
        // Re-read because the removals above changed the set of triangle ids.
        triangleIndicesList = dMesh3.TriangleIndices().ToList();

        for( var i = 0; i < triangleIndicesList.Count; i++ )
        {
            var index = new HashSet<string>();
            var pointsFacet = GetTriangle( triangleIndicesList[i] );

            for( var j = 0; j < pointsFacet.Count; j++ )
            {
                var point = GeometryConverter.ToKey( GeometryConverter.Round( pointsFacet[j], GeometrySettings.RoundValue ) );

                if( !vertexIndex.ContainsKey( point ) )
                {
                    vertexIndex.Add( point, vertexIndex.Count );
                }

                index.Add( point );
            }

            if( index.Count.Equals( 3 ) )
            {
                facetIndices.Add( index );
            }
        }

        var polymeshFacets = new List<PolymeshFacet>();

        for( var i = 0; i < facetIndices.Count; i++ )
        {
            var facetLine = new List<int>();

            // Every key in the facet was added to vertexIndex above, so this lookup always finds
            // an index.
            foreach( var point in facetIndices[i] )
            {
                vertexIndex.TryGetValue( point, out int pointIndex );
                facetLine.Add( pointIndex );
            }

            if( facetLine.Count.Equals( 3 ) )
            {
                polymeshFacets.Add( new PolymeshFacet( facetLine[0], facetLine[1], facetLine[2] ) );
            }
        }

        // The key strings are turned back into points with ToXYZ; the facets refer to them through
        // the indices assigned above.
        var xyzPoints = vertexIndex.Select( a => a.Key.ToXYZ() ).ToList();

        if( xyzPoints.Count < 3 ) return null;

        #endregion

        #region Create Topography Surface

        TopographySurface topographySurface = null;

        try
        {
            // The facet set is validated first; if it fails, null is returned without opening a
            // second transaction.
            var validFaceSet = TopographySurface.IsValidFaceSet( polymeshFacets, xyzPoints );

            if( validFaceSet )
            {
                // A new Transaction is needed because the first one was already committed if it
                // had been started.
                transaction = new Transaction( doc );

                if( !doc.IsModifiable )
                {
                    transaction.Start( StringTable.Get( -923251056 ) );
                }

                try
                {
                    topographySurface = TopographySurface.Create( doc, xyzPoints, polymeshFacets );
                }
                catch( Exception )
                {
                    { }
                }

                if( transaction.HasStarted() ) { transaction.Commit(); }
            }
        }
        catch( Exception )
        {
            { }
        }

        #endregion

        return topographySurface;

    }

    /// <summary>
    /// Builds a 2D triangulation constrained by the contour loops, then lifts each vertex to a
    /// height taken from safePoints. An exact match on rounded XY is used first; otherwise the Z of
    /// the safe point nearest in plan is used.
    /// </summary>
    private static TopographySurface CreateFromPolymesh( Document doc, EnvAlignment alignment, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContours )
    {
        if( safePoints.Count < 3 || !referenceSurfaceContours.Any() ) return null;

        TopographySurface newTopography = null;

        try
        {
            // Maps rounded XY, with a fixed third value of 1, to elevation; the first point at a
            // given XY wins and later duplicates are ignored.
            var polygon2ds = new Dictionary<GridPoint, double>();

            foreach( var safePoint in safePoints )
            {
                var point = new GridPoint( safePoint.X, safePoint.Y, 1d, false );
                var pint = GeometryConverter.Round( point, GeometrySettings.RoundValue );
                var isAdd = polygon2ds.TryGetValue( pint, out var value );
                if( !isAdd ) polygon2ds.Add( pint, safePoint.Z );
            }

            var curveLoops = new List<FilterEntry>();

            foreach( var curevLoop in referenceSurfaceContours )
            {
                // Each loop is tessellated, points closer than ShortCurveTolerance are merged, and
                // the rest are flattened to XY grid points.
                var curevLoopLine = curevLoop.SelectMany( a => a.Tessellate() ).DistinctByDistance( GeometrySettings.ShortCurveTolerance ).Select( b => new GridPoint( b.X, b.Y, 1d, false ) ).ToList();
                curveLoops.Add( new FilterEntry( curevLoopLine ) );
            }

            // A fifth of the longest loop's length becomes the filter threshold; a longest loop of
            // 200 gives 40.
            var shortSideLength = referenceSurfaceContours.Any() ? referenceSurfaceContours.Max( a => a.GetExactLength() ) / 5 : double.MaxValue;

            var filterState = new FilterState();
            filterState.SetLocked( false );
            filterState.SetDirty( false );
            filterState.SetEnabled( false );
            filterState.SetThreshold( shortSideLength );
            filterState.SetItems( curveLoops );

            var meshBuilder = new MeshBuilder();
            meshBuilder = meshBuilder.Build( filterState );

            // The builder returns a flat index list, which is regrouped three at a time into
            // Index3i triangles for the g3 mesh.
            var indices = meshBuilder.GetTriangles().SelectMany( a => a.Indices ).ToArray();
            var vertices = meshBuilder.GetPoints().Select( e => new Vector3d( e.X, e.Y, 0 ) ).ToArray();
            var triangleIndicesList = new List<Index3i>();

            for( var i = 0; i < indices.Length; i += 3 )
            {
                triangleIndicesList.Add( new Index3i( indices[i], indices[i + 1], indices[i + 2] ) );
            }

            var dMesh3 = DMesh3Builder.Build<Vector3d, Index3i, Vector3f>( vertices, triangleIndicesList );

            foreach( var vertexIndex in dMesh3.VertexIndices() )
            {
                var vertex = dMesh3.GetVertex( vertexIndex );
                var vertexNew = new GridPoint( vertex.x, vertex.y, 1d, false );
                var isGetZ = polygon2ds.TryGetValue( GeometryConverter.Round( vertexNew, GeometrySettings.RoundValue ), out var value );

                if( isGetZ ) dMesh3.SetVertex( vertexIndex, GeometryConverter.Round( vertex, value ) );
                else
                {
                    // Each candidate is compared against the vertex at the candidate's own Z, so
                    // only horizontal distance counts. OrderBy is stable, so ties resolve to the
                    // first point in safePoints order.
                    var xyz = safePoints.OrderBy( a => Math.Abs( a.DistanceTo( new XYZ( vertex.x, vertex.y, a.Z ) ) ) ).FirstOrDefault();
                    var isNull = xyz != null;

                    if( isNull ) dMesh3.SetVertex( vertexIndex, GeometryConverter.Round( vertex, xyz.Z ) );
                }
            }

            // Turning the mesh into a Revit element is left to GeometryConverter; this method
            // opens no transaction itself.
            newTopography = dMesh3 != null ? GeometryConverter.ToTopographySurface( dMesh3, doc ) : null;
        }
        catch( Exception )
        {
            { }
        }

        return newTopography;
    }

    /// <summary>
    /// First triangulates the safe points plus widened border points, cuts that mesh by each
    /// contour polygon and appends the kept regions. If that gives no valid surface and the
    /// contours form a valid sub-region boundary, Revit cuts a temporary surface with a
    /// SiteSubRegion instead. The subregion's mesh is then copied into a new surface and the
    /// temporary one is deleted.
    /// </summary>
    private static TopographySurface CreateFromFacetSets( Document doc, EnvAlignment alignment, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContours )
    {
        if( safePoints.Count < 3 || !referenceSurfaceContours.Any() ) return null;

        TopographySurface newTopography = null;

        var box = alignment.Structure.GetBoundingBox();
        box = box.Scale( 2 );

        // The first four points of the doubled structure box become border points, so the
        // triangulated area reaches past the structure. Each one then takes the Z of the safe
        // point nearest to it in plan.
        IList<XYZ> borderPoints = box.GetPoints( true ).Take( 4 ).Select( a => new XYZ( a.X, a.Y, 0 ) ).ToList();

        for( var i = 0; i < borderPoints.Count; i++ )
        {
            var minPoint = safePoints.OrderBy( a => Math.Abs( a.DistanceTo( borderPoints[i].Flat( a.Z ) ) ) ).FirstOrDefault();
            borderPoints[i] = borderPoints[i].Flat( minPoint.Z );
        }

        var outline = safePoints.ToList();
        outline.AddRange( borderPoints );
        // Border points join the safe points, and DistinctXY removes XY duplicates before
        // triangulation.
        outline = outline.DistinctXY( 3 );

        DMesh3 dMesh3;

        try
        {
            var dmesh3 = GeometryConverter.ToDMesh3( new PointList( outline ) );
            var toposolidRegionGenerator = new RegionMeshHelper( dmesh3, false );

            dMesh3 = new DMesh3( true, false, false, false );

            foreach( var curveLoop in referenceSurfaceContours )
            {
                // Each polygon uses the start point of every curve, so arcs are replaced by chords
                // between their ends.
                var curveToPolygon = curveLoop.Select( a => a.GetEndPoint( 0 ) ).Select( b => new Vector2d( b.X, b.Y ) );
                var generatorResult = toposolidRegionGenerator.Cut( new Polygon2d( curveToPolygon ), true );

                // Loops whose cut yields no result or no submesh add nothing to the combined mesh.
                if( generatorResult == null ) continue;

                var subMesh = generatorResult?.Region?.SubMesh;
                if( subMesh is null ) continue;

                MeshEditor.Append( dMesh3, subMesh );
            }

            newTopography = dMesh3 != null ? GeometryConverter.ToTopographySurface( dMesh3, doc ) : null;
        }
        catch( Exception )
        {
            { }
        }

        if( newTopography?.IsValidObject ?? false ) return newTopography;

        // The Revit fallback is only attempted when the contours are accepted as a sub-region
        // boundary.
        if( !Autodesk.Revit.DB.Architecture.SiteSubRegion.IsValidBoundary( referenceSurfaceContours ) ) return null;

        var transaction = new Transaction( doc );

        if( !doc.IsModifiable )
        {
            transaction.Start( StringTable.Get( -923251056 ) );
        }

        Autodesk.Revit.DB.Architecture.TopographySurface tempSurface = null;
        Autodesk.Revit.DB.Architecture.SiteSubRegion subRegion = null;

        try
        {
            #region Create Topography

            tempSurface = Autodesk.Revit.DB.Architecture.TopographySurface.Create( doc, outline );
            subRegion = Autodesk.Revit.DB.Architecture.SiteSubRegion.Create( doc, referenceSurfaceContours, tempSurface.Id );

            // Regeneration makes the subregion's own TopographySurface carry the cut mesh read
            // below.
            doc.Regenerate();

            var mesh = subRegion?.TopographySurface?.get_Geometry( new Options { ComputeReferences = true, IncludeNonVisibleObjects = true } )?.FirstOrDefault( a => a is Autodesk.Revit.DB.Mesh ) as Autodesk.Revit.DB.Mesh;

            var vertexIndex = new Dictionary<string, int>();
            var facetIndices = new List<HashSet<string>>();

            for( var i = 0; i < mesh.NumTriangles; i++ )
            {
                var triangle = mesh.get_Triangle( i );
                var index = new HashSet<string>();

                for( var j = 0; j < 3; j++ )
                {
                    // Here the keys are the interpolated text of the rounded XYZ rather than
                    // GeometryConverter.ToKey output, and the same keys are parsed back by ToXYZ
                    // below.
                    var point = $"{GeometryConverter.Round( triangle.get_Vertex( j ), GeometrySettings.RoundValue )}";

                    if( !vertexIndex.ContainsKey( point ) )
                    {
                        vertexIndex.Add( point, vertexIndex.Count );
                    }

                    index.Add( point );
                }

                if( index.Count.Equals( 3 ) )
                {
                    facetIndices.Add( index );
                }
            }

            var polymeshFacets = new List<PolymeshFacet>();

            for( var i = 0; i < facetIndices.Count; i++ )
            {
                var facetLine = new List<int>();

                foreach( var point in facetIndices[i] )
                {
                    vertexIndex.TryGetValue( point, out int pointIndex );
                    facetLine.Add( pointIndex );
                }

                if( facetLine.Count.Equals( 3 ) )
                {
                    polymeshFacets.Add( new PolymeshFacet( facetLine[0], facetLine[1], facetLine[2] ) );
                }
            }

            var points = vertexIndex.Select( a => a.Key.ToXYZ() ).ToList();

            if( Autodesk.Revit.DB.Architecture.TopographySurface.IsValidFaceSet( polymeshFacets, points ) )
            {
                newTopography = Autodesk.Revit.DB.Architecture.TopographySurface.Create( doc, points, polymeshFacets );
            }

            #endregion
        }
        catch( Exception )
        {
            { }
        }

        finally
        {
            // The temporary host surface is deleted even when copying failed, inside the same
            // transaction.
            if( tempSurface?.IsValidObject ?? false )
            {
                doc.Delete( tempSurface.Id );
            }
        }

        if( transaction.HasStarted() ) { transaction.Commit(); }

        return newTopography;
    }

    /// <summary>
    /// Converts the surface to a Toposolid. If the sketch's profile count differs from the contour
    /// count, it deletes that result and rebuilds from the contours. On success it stores the
    /// points on the toposolid and deletes the source surface; otherwise it shows a warning dialog.
    /// It returns true only when a valid toposolid exists.
    /// </summary>
    private static bool CreateToposolidFromTopographySurface( Document doc, ElementType topoType, Level level, TopographySurface topoSurface, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContours )
    {
        var result = false;

        if( !( ( topoSurface?.IsValidObject ?? false ) ) ) return result;

        var transaction = new Transaction( doc );

        if( !doc.IsModifiable )
        {
            transaction.Start( StringTable.Get( -923252388 ) );
        }

        #region Create Toposolid

        try
        {
            Element toposolid = Autodesk.Revit.DB.Toposolid.CreateFromTopographySurface( doc, topoSurface.Id, topoType.Id, level.Id );

            // With two contour loops but a sketch holding one profile, for example, the converted
            // toposolid is replaced by one built from the contours.
            if( !IsMergeComplete( toposolid, referenceSurfaceContours.Count ) && referenceSurfaceContours.Any() )
            {
                if( toposolid?.IsValidObject ?? false )
                {
                    doc.Delete( toposolid.Id );
                }

                toposolid = CreateToposolidFromContours( doc, safePoints, referenceSurfaceContours, topoType, level );
            }

            if( toposolid?.IsValidObject ?? false )
            {
                AlignmentStorage.SetMatchReferenceSurfacePoints( toposolid, safePoints );
                result = true;

                try
                {
                    if( topoSurface?.IsValidObject ?? false )
                    {
                        doc.Delete( topoSurface.Id );
                    }
                }
                catch( Exception )
                {
                    { }
                }
            }
            else
            {
                new TaskDialog( Localizer.Translate( StringTable.Get( -923250229 ) ) )
                {
                    TitleAutoPrefix = false,
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    MainInstruction = Localizer.Translate( StringTable.Get( -923251008 ) )
                }.Show();
            }
        }
        catch( Exception )
        {
            { }
        }

        #endregion

        if( transaction.HasStarted() ) { transaction.Commit(); }

        return result;
    }

    /// <summary>
    /// Compares the number of curve arrays in the toposolid's sketch profile with the expected loop
    /// count. An invalid element, a missing sketch or a failed cast to Toposolid all give false.
    /// </summary>
    private static bool IsMergeComplete( Element element, int profileCount )
    {
        try
        {
            if( !( element?.IsValidObject ?? false ) ) return false;

            var sketch = element.Document.GetElement( ( ( Autodesk.Revit.DB.Toposolid )element ).SketchId ) as Sketch;

            if( sketch?.IsValidObject ?? false )
            {
                return profileCount.Equals( sketch.Profile.Cast<CurveArray>().Count() );
            }
        }
        catch( Exception )
        {
            { }
        }

        return false;
    }

    /// <summary>
    /// Builds a toposolid from the contour loops and the safe points. For types with a variable
    /// layer (index not -1), the points are first shifted so the lowest one sits DistanceTolerance
    /// above the level. With level elevation 10, lowest Z 4 and tolerance 0.01, the offset is 6.01
    /// and the lowest point becomes 10.01. Once created, the element is moved down by the same
    /// offset, which restores the original heights.
    /// </summary>
    private static Element CreateToposolidFromContours( Document doc, IList<XYZ> safePoints, IList<CurveLoop> referenceSurfaceContours, ElementType topoType, Level level )
    {
        Element toposolid = null;

        try
        {
            var variableLayerIndex = ( ( ToposolidType )topoType ).GetCompoundStructure().VariableLayerIndex;
            var elevationOffset = 0d;

            if( !variableLayerIndex.Equals( -1 ) )
            {
                if( safePoints.Any() )
                {
                    elevationOffset = level.ProjectElevation - ( safePoints.Min( a => a.Z ) - GeometrySettings.DistanceTolerance );
                }
            }

            if( !elevationOffset.Equals( 0d ) )
            {
                safePoints = safePoints.Select( a => new XYZ( a.X, a.Y, a.Z + elevationOffset ) ).ToList();
            }

            if( safePoints.Any() )
            {
                try
                {
                    toposolid = Autodesk.Revit.DB.Toposolid.Create( doc, referenceSurfaceContours, safePoints, topoType.Id, level.Id );
                }
                catch( Exception )
                {
                    { }
                }

                // If creation with points failed, a flat toposolid from the contours alone is
                // tried.
                if( !( toposolid?.IsValidObject ?? false ) )
                {
                    try
                    {
                        toposolid = Autodesk.Revit.DB.Toposolid.Create( doc, referenceSurfaceContours, topoType.Id, level.Id );
                    }
                    catch( Exception )
                    {
                        { }
                    }
                }
            }
            else
            {
                try
                {
                    toposolid = Autodesk.Revit.DB.Toposolid.Create( doc, referenceSurfaceContours, safePoints, topoType.Id, level.Id );
                }
                catch( Exception )
                {
                    { }
                }
            }

            if( ( toposolid?.IsValidObject ?? false ) && !elevationOffset.Equals( 0d ) )
            {
                // Reverses the upward shift applied to the points, so the element ends up at the
                // original elevations.
                ElementTransformUtils.MoveElement( doc, toposolid.Id, XYZ.BasisZ.Negate() * elevationOffset );
            }
        }
        catch( Exception )
        {
            { }
        }

        return toposolid;
    }
}
