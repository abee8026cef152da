/// <summary>
/// Declares one parameterless Refresh operation for implementers to provide.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
