/*
 * Collects walls that continue a chain end to end. The chain grows at two open ends, the true and
 * false connector points. Each candidate's visible curve is tested against both ends, and a match
 * moves that end to the candidate's far point and records its curve, so the test itself advances
 * the chain. Other checks compare a wall with the main wall by level, type and id, or compare its
 * base and top with the target values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using PluginLib.Extensions;
using prjAAWProperties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed partial class WallChainBuilder
{
  private double _allowedDistanceToConnect;

  public int ExpectedValue;
  public double TargetX, TargetY, TargetOffset;
  private readonly Wall _mainWall;
  private readonly Curve _curve;
  private readonly List<Wall> _others;
  private XYZ _pointConnectorTrue;
  private XYZ _pointConnectorFalse;
  private Curve _visitedCurve;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private List<Wall> _innDynamicChain;
  #region Private

  /// <summary>
  /// Prefers a clone of the wall's IFC-trimmed curve and falls back to the location curve when that
  /// call returns null or throws.
  /// </summary>
  private Curve GetVisibleCurve(Wall w)
  {
    Curve reference = (w.Location as LocationCurve).Curve;
    try
    {
      Curve trimmedCurve = ExporterIFCUtils.GetWallTrimmedCurve(w);
      reference = trimmedCurve?.Clone() ?? reference;
    }
    catch (Exception ex)
    {
    }
    return reference;
  }

  public List<Wall> GetChainedWalls()
  {
    return _innDynamicChain;
  }

  public void SetChainedWalls(List<Wall> ww)
  {
    _innDynamicChain = ww;
  }

  /// <summary>
  /// Needs the chain list set through SetChainedWalls. Each pass takes the first remaining wall
  /// that attaches, moves it from _others into the chain and searches again. It stops when no wall
  /// attaches or after 5000 walls.
  /// </summary>
  private void FindExtendingChain()
  {
    Wall w = _others.FirstOrDefault(IfAllowedDistanceToConnect);
    if (w is null)
      return;

    for(int i = 0; i < 5000; i++)
    {
      GetChainedWalls().Add(w);
      _others.Remove(w);
      w = _others.FirstOrDefault(IfAllowedDistanceToConnect);
      if (w is null)
        return;
    }
  }

  private bool IfAllowedDistanceToConnect(Wall wall)
  {
    Curve anotherWallCurve = GetVisibleCurve(wall);

    bool result;
    XYZ anoWallP1 = anotherWallCurve.GetEndPoint(0);
    XYZ anoWallP2 = anotherWallCurve.GetEndPoint(1);
    // Two lines connect only if they are parallel within 0.01; arcs and other curves skip this
    // check.
    if(anotherWallCurve is Line anoWallLine && _visitedCurve is Line vWallLine)
    {
      if(!anoWallLine.IsParallel(vWallLine, 0.01))
      {
        result = false;
        return result;
      }
    }

    // The ends are tried in this order: P2 against the true end, P2 against the false end, then P1
    // against each. If the true end is at (10,0,0) and a wall runs from (10,0,0) to (15,0,0), the
    // wall matches by P1 and the true end moves to (15,0,0).
    if (anoWallP2.IsAlmostEqualTo(_pointConnectorTrue))
    {
      _pointConnectorTrue = anoWallP1;
      _visitedCurve = anotherWallCurve;
      result = true;
    }
    else if (anoWallP2.IsAlmostEqualTo(_pointConnectorFalse))
    {
      _pointConnectorFalse = anoWallP1;
      _visitedCurve = anotherWallCurve;
      result = true;
    }
    else if (anoWallP1.IsAlmostEqualTo(_pointConnectorTrue))
    {
      _pointConnectorTrue = anoWallP2;
      _visitedCurve = anotherWallCurve;
      result = true;
    }
    else if (anoWallP1.IsAlmostEqualTo(_pointConnectorFalse))
    {
      _pointConnectorFalse = anoWallP2;
      _visitedCurve = anotherWallCurve;
      result = true;
    }
    else
    {
      result = false;
    }
    return result;
  }

  private bool IfLocatedWithin(Wall wall)
  {
    double maxZ = wall.GetWallTopElevation();
    double minZ = wall.GetWallTopHeight();

    // Compares TargetX with the wall's base elevation and TargetY with its top, each within the
    // connect distance.
    bool result = Math.Abs(TargetX - maxZ) < _allowedDistanceToConnect
      && Math.Abs(TargetY - minZ) < _allowedDistanceToConnect;
    return result;
  }

  private bool IfSameLevel(Wall wall)
  {
    bool result = wall.LevelId == _mainWall.LevelId;
    return result;
  }

  private bool IfSameType(Wall wall)
  {
    bool result = wall.WallType.Id == _mainWall.WallType.Id;
    return result;
  }

  private bool IsNotItself(Wall wall)
  {
    return wall.Id != _mainWall.Id;
  }
  #endregion
}
