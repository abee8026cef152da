namespace WalEditorAdvancedData
{
    /// <summary>
    /// The name string equals the field name, so renaming the field changes the stored key.
    /// </summary>
    public static class StringConst
    {
        public static string runUpdaterName = nameof(runUpdaterName);
    }
}
