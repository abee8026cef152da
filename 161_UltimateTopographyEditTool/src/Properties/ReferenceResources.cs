namespace UltimateTopographyEditTool.Properties
{
    /// <summary>
    /// The tool's texts of the slope path: the name of the transaction that deletes its preview,
    /// as 041's copy of the provider names it.
    /// </summary>
    internal static class ReferenceResources
    {
        internal static string Singleton_DeletePreviewStrArg7 => "PA_DeletePreview";
    }
}
