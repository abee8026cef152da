/*
 * Turns one corner joint into triangles by classifying the corner and taking one of three routes.
 * Straight corners go to the injected writer and yield an empty list. Right corners join the
 * triangles of a PlanarTriangulator with those of a SlopeTriangleFactory. Left corners build a
 * second joint from offset points, pass it to an ArcSlopeTriangleCreator, and add slope triangles
 * from the original joint. SetDispatcher should run before CreateTriangles so the dispatcher
 * reaches the writer and the sub-creators.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ArcTriangleGenerator : ITriangleCreator
{
	private readonly IElementWriter aac05YanCreator;
	/// <summary>
	/// Null until SetDispatcher is called; passed unchanged to the writer and the sub-creators.
	/// </summary>
	private IElementSession new_logger;
	/// <summary>
	/// Overwritten on every CreateTriangles call so the helpers can pass the current document to
	/// the sub-creators.
	/// </summary>
	private Document document;

	public ArcTriangleGenerator(IElementWriter x)
	{
		aac05YanCreator = x;
	}

	public IEnumerable<ITriangle> CreateTriangles(Document m_document, CornerJoint _ter_and_bor,
		SurfaceSelection _parameters)
	{
		this.document = m_document;
		var _kind_of_line = _ter_and_bor.ClassifyCorner();
		return GetTrianglesForKindOfLine(_kind_of_line, _parameters, _ter_and_bor);
	}

	private IList<ITriangle> GetTrianglesForKindOfLine(CornerType _kind_of_line, SurfaceSelection _cf,
		CornerJoint _ter_and_bor)
	{
		switch (_kind_of_line)
		{
			case CornerType.Straight:
				return GetTrianglesForStraightLine(_ter_and_bor, _cf);
			case CornerType.Right:
				return GetTrianglesForCurvedLine(_ter_and_bor, _cf);
			case CornerType.Left:
				return GetTrianglesForRoundedCurvedLine(_ter_and_bor, _cf);
			default:
				// Any other CornerType value throws instead of giving an empty result.
				throw new System.ArgumentOutOfRangeException();
		}
	}

	public void SetDispatcher(IElementSession x)
	{
		this.new_logger = x;
	}

	private IList<ITriangle> GetTrianglesForStraightLine(CornerJoint _ter_and_bor, SurfaceSelection x)
	{
		aac05YanCreator.Write(_ter_and_bor, x, new_logger);
		// The writer handles straight corners itself, so no triangles come back for them.
		return new List<ITriangle>();
	}

	private IList<ITriangle> GetTrianglesForCurvedLine(CornerJoint x, SurfaceSelection y)
	{
		var planar = new PlanarTriangulator();
		// SetDispatcher must run first, or the dispatcher passed here is null.
		planar.SetDispatcher(new_logger);
		var by = planar.CreateTriangles(document, x, y).ToList();
		var slope = new SlopeTriangleFactory();
		var is_ = slope.CreateTriangles(document, x, y).ToList();
		// Planar triangles come first in the result, then slope triangles.
		return by.Concat(is_).ToList();
	}

	private IList<ITriangle> GetTrianglesForRoundedCurvedLine(CornerJoint x, SurfaceSelection y)
	{
		// Crossing the direction with BasisZ gives its plan perpendicular: for (1,0,0) and BasisZ
		// (0,0,1), the result is (0,-1,0).
		var incoming_normal = x.GetIncomingDirection().CrossProduct(EnvPoint.BasisZ).Normalize();
		var incoming_point = x.GetVertex() + incoming_normal;
		var outgoing_normal = x.GetOutgoingDirection().CrossProduct(EnvPoint.BasisZ).Normalize();
		var outgoing_point = x.GetVertex() + outgoing_normal;
		// The new joint keeps the vertex, and its two ends are unit offsets along each normal.
		var arc_joint = new CornerJoint(x.GetVertex(), incoming_point, outgoing_point);
		var arc_creator = new ArcSlopeTriangleCreator();
		arc_creator.SetDispatcher(new_logger);
		var by = arc_creator.CreateTriangles(document, arc_joint, y).ToList();
		var slope = new SlopeTriangleFactory();
		// Slope triangles use the original joint x, not arc_joint.
		var is_ = slope.CreateTriangles(document, x, y).ToList();
		return by.Concat(is_).ToList();
	}
}
