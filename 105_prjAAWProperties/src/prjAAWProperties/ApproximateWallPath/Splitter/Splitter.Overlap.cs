using Autodesk.Revit.DB;

namespace prjAAWProperties.ApproximateWallPath.Splitter;

public partial class Splitter
{
	/// <summary>
	/// With a negative spacing the chords are stepped shorter by the overlap (_difference), and each
	/// is drawn that much longer past its end, so that it overlaps the next one.
	/// </summary>
	private static Line CreateLineWithHeight(Line line, double difference)
	{
		return Line.CreateBound(line.GetEndPoint(0), line.GetEndPoint(1) + line.Direction * difference);
	}
}
