/// <summary>
/// Implements IRefreshable2 with no members of its own, for use where no view needs refreshing.
/// </summary>
internal sealed class ViewStub : IRefreshable2
{
    public ViewStub()
    {
    }
}
