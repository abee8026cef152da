namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;

/// <summary>
/// Builders hold resources, so every instance must be disposed after use.
/// </summary>
internal interface ITriangleSurfaceBuilder : IDisposable
{
  IList<ITriangle> MergeTriangles(Document doc, IList<ITriangle> triangles, IList<ITriangle> otherTriangles);
  /// <summary>
  /// The two flags choose which of the two triangle sets is searched when the point is resolved.
  /// </summary>
  EnvPoint ResolvePoint(EnvPoint point, bool checkFirst, bool checkSecond);
  IList<ITriangle> CombineTriangles(IList<ITriangle> triangles, IList<ITriangle> otherTriangles);
  IList<ITriangle> ExtractTriangles(Document doc, IList<ITriangle> triangles, IList<ITriangle> otherTriangles);
  bool IsTriangleValid(ITriangle triangle);
  bool ContainsTriangle(ITriangle triangle);
}
