/// <summary>
/// Single provide call that reports an operation status.
/// </summary>
internal interface IProvider
{
    OperationStatus Provide();
}
