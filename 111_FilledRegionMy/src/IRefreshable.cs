/// <summary>
/// Contract for an object that can be refreshed through one parameterless call.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
