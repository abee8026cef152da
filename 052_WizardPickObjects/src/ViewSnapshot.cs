/// <summary>
/// The rest of this class stands in part 177_ResultingSurfaceIoC (not in the build yet); ViewState
/// here only holds a field of it.
/// </summary>
internal sealed partial class ViewSnapshot
{
}
