namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Command that keeps the supplied reference provider.
/// </summary>
internal sealed class CommandWrapper : CommandBase
{
    private readonly IReferenceProvider _ReferenceProvider;
    public CommandWrapper(IReferenceProvider referenceProvider)
    {
        _ReferenceProvider = referenceProvider;
    }
}
