namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using EnvTransform = ResultingSurfaceIoC.Utils.EnvTransform;

/// <summary>
/// Overloads cover triangles, wrapped lines and plain Revit lines, so each geometry kind can be
/// moved or scaled without converting it first.
/// </summary>
internal interface IGeometryTransformer
{
	IList<ITriangle> TransformLines(IList<ITriangle> source, EnvTransform transform);
	/// <summary>
	/// The parameter is named angle but is passed to a scaling operation; read the implementation
	/// before assuming its units.
	/// </summary>
	IList<ITriangle> ScaleLines(IList<ITriangle> source, double angle);
	IList<IRevitLine> TransformLines(IList<IRevitLine> source, EnvTransform transform);
	IList<IRevitLine> ScaleLines(IList<IRevitLine> source, double angle);
	IList<Autodesk.Revit.DB.Line> ScaleLines(IList<Autodesk.Revit.DB.Line> source, double angle);
}
