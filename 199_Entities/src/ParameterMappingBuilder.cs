namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Maps type sets to parameters using the key-value store.
/// </summary>
internal sealed class ParameterMappingBuilder : ITypeSetProcessor
{
    private readonly IKeyValueStore _store;

    public ParameterMappingBuilder(IKeyValueStore store)
    {
        _store = store;
    }
}
