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
