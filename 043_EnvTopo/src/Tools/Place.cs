namespace EnvTopo.Tools
{
    /// <summary>
    /// The chain end a line joins at.
    /// </summary>
    public enum Place
    {
        FirstPoint,
        LastPoint
    }
}
