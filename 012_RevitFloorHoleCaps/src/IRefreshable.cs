/// <summary>
/// Contract for objects that can be asked to refresh themselves, with no arguments.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
