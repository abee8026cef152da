/// <summary>
/// Runnable unit of work reporting completion and an untyped result.
/// </summary>
internal interface ITask
{
    bool IsComplete();

    object GetResult();

    void Run();
}
