/// <summary>
/// A RenderHost that declares no members of its own.
/// </summary>
internal sealed class NullRenderer : RenderHost
{
}
