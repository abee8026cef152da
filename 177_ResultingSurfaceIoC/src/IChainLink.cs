/// <summary>
/// Link in a chain; SetNext attaches the following handler.
/// </summary>
internal interface IChainLink
{
    void SetNext(IChainLink next);

    bool HasNext();
}
