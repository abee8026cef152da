/// <summary>
/// Adds no members to DefaultCurveToolBase; all of its behaviour is inherited.
/// </summary>
internal sealed class DefaultCurveTool : DefaultCurveToolBase
{
}
