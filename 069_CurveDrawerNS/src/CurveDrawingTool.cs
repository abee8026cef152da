/// <summary>
/// Declares no members of its own and only implements IIconProvider.
/// </summary>
internal sealed class CurveDrawingTool: IIconProvider
{
}
