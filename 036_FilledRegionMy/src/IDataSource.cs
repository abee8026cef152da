/// <summary>
/// A resettable source that reports availability and fetches an untyped object.
/// </summary>
internal interface IDataSource
{
    bool IsAvailable();

    object Fetch();

    void Reset();
}
