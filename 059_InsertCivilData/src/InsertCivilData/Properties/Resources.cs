namespace InsertCivilData.Properties
{
    /// <summary>
    /// The tool's resource texts; its .resx is not in the first commit. The preview's transaction name is the one
    /// that 101's copy of the same preview gives in plain text.
    /// </summary>
    internal static class Resources
    {
        internal static string Create3dView => "Create preview 3d view";
    }
}
