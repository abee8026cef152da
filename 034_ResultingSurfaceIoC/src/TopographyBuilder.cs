using Autodesk.Revit.DB;

/// <summary>
/// Implements ITriangleGenerator; the line session and document are not set by the parameterless
/// constructor.
/// </summary>
internal sealed class TopographyBuilder : ITriangleGenerator
{
    private ILineSession _lineSession;
    private Document _doc;

    public TopographyBuilder()
    {
    }
}
