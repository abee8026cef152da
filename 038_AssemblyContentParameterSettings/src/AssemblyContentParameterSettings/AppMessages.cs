namespace AssemblyContentParameterSettings
{
    /// <summary>
    /// Keys of the add-in's messages, translated through <see cref="Localizer"/>.
    /// </summary>
    public static class AppMessages
    {
        public const string ExceptionHandling = "ExceptionHandling";
        public const string DEVELOPER = "DEVELOPER";
        public const string AdditionalManuallyTitle = "AdditionalManuallyTitle";
        public const string TransactionNameExtensibleStorageCreation = "TransactionNameExtensibleStorageCreation";
    }
}
