namespace VELRORIA
{
    /// <summary>
    /// The shared parameters that the parameter manager knows by a fixed GUID.
    /// </summary>
    public enum SharedParamKey
    {
        IfcPhysicalCompoundId,
    }
}
