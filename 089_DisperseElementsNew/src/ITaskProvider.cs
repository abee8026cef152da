/// <summary>
/// Supplies an ITask through its single method, for callers needing work.
/// </summary>
internal interface ITaskProvider
{
    ITask GetTask();
}
