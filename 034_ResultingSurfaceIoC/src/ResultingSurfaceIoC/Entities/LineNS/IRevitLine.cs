/*
 * Wraps a Revit Line behind an interface whose points, directions, projections and tessellation
 * use EnvPoint instead of XYZ, and adds an Id, a Hash and sameness checks.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System.Collections.Generic;

namespace ResultingSurfaceIoC.Entities.LineNS;

public interface IRevitLine
{
  Line Line { get; }
  EnvPoint EndPoint { get; }
  EnvPoint StartPoint { get; }

  EnvPoint Direction { get; }

  EnvPoint Intersect(IRevitLine revitLine);

  IRevitLine CreateTransformed(EnvTransform transform);

  EnvPoint GetEndPoint(int end);

  double GetEndParameter(int end);

  (EnvPoint Point, double Param) Project(EnvPoint point);

  double Distance(EnvPoint point);
  
  IList<EnvPoint> Tessellate();

  IRevitLine CreateReversed();

  public double Length { get; }
  EnvPoint Evaluate(double param, bool isNormal);
  IRevitLine Clone();
  /// <summary>
  /// MakeBound returns nothing, so any change it makes is to this instance.
  /// </summary>
  void MakeBound(double param1, double param2);
  double ComputeNormalizedParameter(double rawParam);

  IRevitLine CreateOffset(double distance, EnvPoint referenceVector);
  int Hash { get; }
  /// <summary>
  /// Compares within the given tolerance, which defaults to 0.00001; AreSameByReference takes no
  /// tolerance.
  /// </summary>
  bool AreSame(IRevitLine intersectionLine, double tolerance = 0.00001);
  uint Id { get; }
  bool AreSameByReference(IRevitLine intersectionLine);
  public bool IsBound { get; }
  
}
