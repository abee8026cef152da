/// <summary>
/// Contract for objects that can recompute their state on request.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
