/*
 * The constructor builds a transform from the given plane, then maps each line through
 * GetLinePoint and TransformPoint. The resulting array has exactly one point per input line, in
 * input order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed partial class LinesProjector
{
	private readonly Transform _transform;

	private readonly IList<Line> _lines;

	private readonly bool _flag;

	private readonly XYZ[] _projectedPoints;

	public LinesProjector(Plane plane, IList<Line> lines, bool flag = false)
	{
		_lines = lines;
		_flag = flag;
		_transform = CreateTransform(plane);
		_projectedPoints = lines.Select(GetLinePoint).Select(TransformPoint).ToArray();
	}
}
