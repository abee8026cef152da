/// <summary>
/// Holds a value that can be checked for readiness, read as an object and reset.
/// </summary>
internal interface IStateHolder
{
    bool IsReady();

    object GetValue();

    void Reset();
}
