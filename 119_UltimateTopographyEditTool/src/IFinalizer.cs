/// <summary>
/// Single argumentless completion hook.
/// </summary>
internal interface IFinalizer
{
    void Finish();
}
