/// <summary>
/// DefaultTool declares no members; everything it does comes from DrawerContext.
/// </summary>
internal sealed class DefaultTool : DrawerContext
{
}
