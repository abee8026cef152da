namespace EnvTopo.Tools
{
    /// <summary>
    /// Whether a line joins as it is (its start at the chain) or reversed.
    /// </summary>
    public enum Direction
    {
        BeforeParameter,
        AfterParameter
    }
}
