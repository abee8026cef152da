/// <summary>
/// Has no state and a parameterless constructor; it exists to satisfy IParameterCopier.
/// </summary>
internal sealed class ParameterFilterCache : IParameterCopier
{
    public ParameterFilterCache() : base()
    {
    }
}
