/*
 * Derives a floor's outline as curve loops. For each solid in the floor's default geometry it runs
 * an extrusion analysis along negative Z and collects the edge loops of the resulting base face.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

internal sealed class FloorOutlineProvider : ICurveLoopProvider
{
  public IList<CurveLoop> GetCurveLoops( Floor floor )
  {
    return GetSolids( floor ).SelectMany( GetExtrBases ).ToList() ;
  }

  private double GetMinElevation( Solid solid )
  {
    return solid.GetBoundingBox().Min.Z ;
  }

  private IEnumerable<CurveLoop> GetExtrBases( Solid solid )
  {
    // The analysis plane sits one unit below the solid's lowest point, so it stays clear of the
    // solid. For example, a minimum Z of 10.0 gives a plane at Z 9.0.
    var height = GetMinElevation( solid ) - 1.0 ;
    var plane  = GetPlane( height ) ;

    Face basis = ExtrusionAnalyzer.Create( solid, plane, XYZ.BasisZ.Negate() ).GetExtrusionBase() ;

    return GetBoundaries( basis ) ;
  }

  private IEnumerable<CurveLoop> GetBoundaries( Face @base ) { return @base.GetEdgesAsCurveLoops() ; }

  private Plane GetPlane( double height ) { return Plane.CreateByNormalAndOrigin( XYZ.BasisZ, new XYZ( 0, 0, height ) ) ; }

  private IList<Solid> GetSolids( Floor floor ) { return floor.get_Geometry( new Options() ).OfType<Solid>().ToList() ; }
}
