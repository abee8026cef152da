namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Single provide call that reports an operation status.
/// </summary>
internal interface IProvider
{
    OperationStatus Provide();
}
