/// <summary>
/// Minimal contract for an object that performs its work when Run is called, with no arguments and
/// no result.
/// </summary>
internal interface IRunnable
{
    void Run();
}
