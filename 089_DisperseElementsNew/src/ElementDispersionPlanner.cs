/*
 * Turns the polygon sets and options inherited from ScatterCommandBase into placement points, each
 * tagged with a family symbol id. BuildOperations first normalizes each family's spacing: it
 * halves it, raises it to at least UnitConstants.MinimumSize, and nudges equal values apart. It
 * then runs HexAngleSearch once over all polygons when there is a single family, or packs circles
 * polygon by polygon when there are several. In the multi-family case AssignFamilies picks a
 * symbol for each packed point by a random choice weighted by Amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using DisperseElementsNew.Common.Geometry.PointsPlacement.Hex;
using g3;
using System.Numerics;

internal sealed class ElementDispersionPlanner : ScatterCommandBase {
    /// <summary>
    /// Angle step passed to HexAngleSearch.Run in the single-family path.
    /// </summary>
    private double angleStep = 5d;

    public ElementDispersionPlanner( Autodesk.Revit.DB.Document doc, IList<Autodesk.Revit.DB.Reference> references, DisperseSettings form )
                                                                              : base( doc, references, form ) {
    }

    /// <summary>
    /// Equal to 1e-5; SeparateEqualSpacings adds it once per duplicate so that no two families
    /// share the same spacing.
    /// </summary>
    private static readonly double spacingOffset = Math.Pow( 10, -5 );
    public override List<PlacementPoint> BuildOperations() {
        if ( !CollectionUtils.HasItems( polygonSets ) )
            return new List<PlacementPoint>();

        // Each element goes through Clone() before the NoOverlap and Amount edits below; an empty
        // result returns no points.
        var multipleFamiliesElements = ( options.IsMultipleFamilies
            ? options.GetMultipleFamiliesElements()
            : new List<MultipleFamiliesElement> { new( options.GetPlacementFamily().Id, -1, 1, null ) }.Where( a => a.Amount is -1 or 1 ) ).Select( a => a.Clone() ).ToList();
        if ( !CollectionUtils.HasItems( multipleFamiliesElements ) )
            return new List<PlacementPoint>();

        // A lone family gets Amount 1, so the weighting has no effect.
        if ( multipleFamiliesElements.Count.Equals( 1 ) ) {
            multipleFamiliesElements.First().Amount = 1;
        }

        // In single-family mode the spacing comes from options.NoOverlap and is raised to
        // UnitConstants.MinimumSize when smaller.
        if ( !options.IsMultipleFamilies ) {
            multipleFamiliesElements.First().NoOverlap = options.NoOverlap < UnitConstants.MinimumSize
                ? UnitConstants.MinimumSize
                : options.NoOverlap;
        }

        // Halves every spacing and clamps it; for example, NoOverlap 2.0 becomes 1.0, while a
        // value whose half is below MinimumSize becomes MinimumSize.
        foreach ( var multiple in multipleFamiliesElements ) {
            double overlapValue = multiple.NoOverlap * 0.5;

            if ( overlapValue < UnitConstants.MinimumSize )
                overlapValue = UnitConstants.MinimumSize;

            multiple.NoOverlap = overlapValue;
        }

        // Only several families can collide on one spacing value, so only then are equal values
        // separated.
        if ( multipleFamiliesElements.Count > 1 ) {
            SeparateEqualSpacings( multipleFamiliesElements );
        }

        var polygons = polygonSets.SelectMany( a => a.GetPolygons() ).ToList();
        var points = new List<PlacementPoint>();

        // Single family: HexAngleSearch.Run receives all polygons at once. A null result yields an
        // empty list; otherwise its circles are de-duplicated with DistinctByRounding2d (argument
        // 3) and placed at Z = 0 with that family's symbol id.
        if ( multipleFamiliesElements.Count.Equals( 1 ) ) {
            var angleResult = HexAngleSearch.Run( polygons,
                                                  multipleFamiliesElements.First().NoOverlap,
                                                  angleStep );
            var vectorList = angleResult == null
                ? null
                : RevitExtensions.DistinctByRounding2d( angleResult.Circles, 3 );
            points = vectorList?.Select( _ => new PlacementPoint( new XYZ( _.x, _.y, 0 ),
                                                                  multipleFamiliesElements.First().FamilySymbolId ) ).ToList()
                     ?? new List<PlacementPoint>();
        } else {
            // Several families: each polygon is packed on its own, using one PackingCircle per
            // family (spacing and Amount) plus the largest spacing, and polygons that yield
            // nothing are skipped.
            var maxOverlay = multipleFamiliesElements.Max( a => a.NoOverlap );
            var builders = multipleFamiliesElements.Select( a => new CirclePackingPlacer.PackingCircle( a.NoOverlap,
                                                                                                       a.Amount ) )
                                                  .ToList();
            foreach ( var item in polygons ) {
                var collections = new CirclePackingPlacer().PackCircles( item, builders, maxOverlay, 100000 );

                if ( !collections.Any() )
                    continue;

                var newPoints = AssignFamilies( collections.Select( _ => new XYZ( _.x,
                                                                                  _.y,
                                                                                  _.z ) ).ToList(),
                                                multipleFamiliesElements );

                points.AddRange( newPoints );
            }
        }

        return points;
    }

    /// <summary>
    /// Creates points with an invalid id and then sets the id for each one. Returns an empty list
    /// when there are no points, and sorts the result by IntegerId so that points sharing a symbol
    /// end up next to each other.
    /// </summary>
    private List<PlacementPoint> AssignFamilies( IList<XYZ> points, IList<MultipleFamiliesElement> elements ) {
        var newPoints = new List<PlacementPoint>();

        if ( !points.Any() )
            return newPoints;

        newPoints = points.Select( a => new PlacementPoint( a, ElementId.InvalidElementId ) ).ToList();

        // The weighted choice runs only in multi-family mode, with more than one element and at
        // least one id that is not invalid or empty; otherwise every point gets the placement
        // family's id.
        if ( options.IsMultipleFamilies && elements.Count > 1 && !elements.Select( a => a.FamilySymbolId ).All( id => id.IsInvalidOrEmpty() ) ) {
            for ( int pointIndex = 0; pointIndex < newPoints.Count; pointIndex++ ) {
                var suitableElements = elements?.Where( _ => _.FamilySymbolId.IsValidWithoutEmpty() );
                if ( suitableElements.Any() ) {
                    var coord = suitableElements.Count();
                    if ( coord.Equals( 1 ) ) {
                        newPoints[ pointIndex ].SetFamilySymbolId( suitableElements.FirstOrDefault()
                                                                                   .FamilySymbolId );
                    } else {
                        // Draws a value in [0, sum of Amount) and subtracts each Amount in turn
                        // until the remainder is no longer positive. With Amounts 3 and 1, a draw
                        // of 2.5 picks the first; a draw of 3.5 leaves 0.5 after the first and so
                        // picks the second.
                        var randomResult = random.NextDouble() * suitableElements.Sum( _ => _.Amount );
                        newPoints[ pointIndex ].SetFamilySymbolId( suitableElements
                            .SkipWhile( _ => ( randomResult -= _.Amount ) > 0 )
                            .FirstOrDefault().FamilySymbolId );
                    }
                } else {
                    newPoints[ pointIndex ].SetFamilySymbolId( elements?.FirstOrDefault()?.FamilySymbolId );
                }
            }
        } else {
            for ( int i = 0; i < newPoints.Count; i++ ) {
                newPoints[ i ].SetFamilySymbolId( options.GetPlacementFamily()
                                                         .Id );
            }
        }

        newPoints = newPoints.OrderBy( _ => _.IntegerId ).ToList();

        return newPoints;
    }


    /// <summary>
    /// Keeps the first element of each group of equal spacings and adds spacingOffset times the
    /// position to the rest, so three entries at 0.5 become 0.5, 0.50001 and 0.50002.
    /// </summary>
    private void SeparateEqualSpacings( IList<MultipleFamiliesElement> elements ) {
        var groups = elements.Select( ( a, i ) => (a, i) )
                            .GroupBy( a => a.a.NoOverlap )
                            .Where( a => a.Count() > 1 );
        foreach ( var item in groups ) {
            var key = item.Key;
            var groupItems = item.ToList();
            for ( int i = 1; i < groupItems.Count; i++ ) {
                groupItems[ i ].a.NoOverlap = key + spacingOffset * i;
            }
        }
    }
}
