namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

/// <summary>
/// Contract for turning a boundary, given as lines or as points, into triangles; every overload
/// returns a new list rather than editing its input.
/// </summary>
internal interface ITriangulationService
{
	IList<ITriangle> Triangulate(Document doc, IList<IRevitLine> curveLoop, TriangulationMode mode);
	IList<ITriangle> Triangulate(Document doc, IList<EnvPoint> curveLoop, TriangulationMode mode);
	IList<ITriangle> TriangulateLines(Document doc, IList<IRevitLine> curveLoop, TriangulationMode mode);
	/// <summary>
	/// The two flags let a caller restrict points to triangles and pick parallel work; the shorter
	/// overloads leave both choices to the implementation.
	/// </summary>
	IList<ITriangle> Triangulate(Document doc, IList<IRevitLine> curveLoop, TriangulationMode mode, bool isRestrictPointInTriangles, bool isParallel);
	IList<ITriangle> Triangulate(Document doc, SurfaceData data);
}
