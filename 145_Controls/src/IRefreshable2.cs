/// <summary>
/// Refreshes the object's state.
/// </summary>
internal interface IRefreshable2
{
    void Refresh();
}
