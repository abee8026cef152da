using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Collections.Concurrent;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Also disposable, so callers release it after use.
/// </summary>
internal interface IFaceAnalyzer : IDisposable
{
    bool AnalyzeFaces(IList<CurveAnchor> p0, IList<Face> p1);
    /// <summary>
    /// The point overloads return nullable numbers, one per input point presumably.
    /// </summary>
    IList<double?> AnalyzeFaces(IList<XYZ> p0, IList<Face> p1);
    IList<Curve> AnalyzeFaces(IList<Curve> p0, IList<Face> p1);
    void AnalyzeFaces(IList<Face> p0);
    IList<double?> AnalyzeFaces(IList<XYZ> p0);
}
