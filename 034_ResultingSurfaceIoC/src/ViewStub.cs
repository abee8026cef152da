namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Implements IRefreshable2 with no members of its own, for use where no view needs refreshing.
/// </summary>
internal sealed class ViewStub : IRefreshable2
{
    public ViewStub()
    {
    }
}
