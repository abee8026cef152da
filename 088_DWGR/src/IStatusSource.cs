/// <summary>
/// Declares a readiness check, an untyped state getter and a reset.
/// </summary>
internal interface IStatusSource
{
    bool IsReady();

    object GetState();

    void Reset();
}
