namespace WalEditorAdvancedData
{
    /// <summary>
    /// The name string equals the field name, so renaming the field changes the stored key.
    /// </summary>
    public static class StringConst
    {
        public static string runUpdaterName = nameof(runUpdaterName);

        /// <summary>The stored "yes" answer; DontAskParameter reads it when nothing is stored.</summary>
        public static string sYes = "Yes";

        /// <summary>The family template the wall editor builds its families from.</summary>
        public static string templateName = nameof(templateName);
    }
}
