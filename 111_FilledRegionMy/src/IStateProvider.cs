/// <summary>
/// Contract that supplies an IStateHolder to its caller.
/// </summary>
internal interface IStateProvider
{
    IStateHolder GetStateHolder();
}
