namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

/// <summary>
/// Generates triangles through the build runner; the line session and document are set after
/// construction.
/// </summary>
internal sealed class EnvTransformBuilder : ITriangleGenerator
{
	public EnvTransformBuilder(ITriangleBuildRunner buildRunner)
	{
		this.buildRunner = buildRunner;
	}

	class TransformHolder
	{
		public EnvTransform Transform;
	}

	[Serializable]
	class TriangleMappingCache
	{
		/// <summary>
		/// Cached predicates and converters used while mapping triangles, filled on first use.
		/// </summary>
		public static Func<ITriangle, bool> IsTriangleValid;

		public static Action<ITriangle> ApplyTriangle;

		public static Func<XYZ, EnvPoint> ToEnvPoint;

		public static readonly TriangleMappingCache Instance = new TriangleMappingCache();
	}

	class PointListHolder
	{
		public List<EnvPoint> Points;

		public EnvPoint Point;
	}

	private readonly ITriangleBuildRunner buildRunner;

	private ILineSession lineSession;

	private Document document;
}
