/// <summary>
/// Single argumentless invalidation hook.
/// </summary>
internal interface IInvalidatable
{
    void Invalidate();
}
