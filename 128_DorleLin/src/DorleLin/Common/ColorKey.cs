namespace DorleLin.Common
{
    /// <summary>
    /// The kind a picked surface is marked as: terrain (Topo) or slab; Undefined before a kind is
    /// chosen.
    /// </summary>
    public enum ColorKey
    {
        Undefined,
        Topo,
        Slab
    }
}
