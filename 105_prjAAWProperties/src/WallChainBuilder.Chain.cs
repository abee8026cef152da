using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using prjAAWProperties;

internal sealed partial class WallChainBuilder
{
  /// <summary>
  /// The first wall starts the chain; the others of the same type and level, standing between the
  /// same base and top, are added while one of them continues either open end.
  /// </summary>
  public WallChainBuilder(List<Wall> walls)
  {
    _allowedDistanceToConnect = ApproximationDefaults.Tolerance;
    _mainWall = walls.First();
    _curve = GetVisibleCurve(_mainWall);
    TargetX = _mainWall.GetWallTopElevation();
    TargetY = _mainWall.GetWallTopHeight();
    _others = walls.Where(IsNotItself).Where(IfSameType).Where(IfSameLevel).Where(IfLocatedWithin).ToList();
    _pointConnectorTrue = _curve.GetEndPoint(0);
    _pointConnectorFalse = _curve.GetEndPoint(1);
    _visitedCurve = _curve;
    SetChainedWalls(new List<Wall> { _mainWall });
    FindExtendingChain();
  }
}
