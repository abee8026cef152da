/// <summary>
/// Single argumentless refresh hook.
/// </summary>
internal interface IRefreshable2
{
    void Refresh();
}
