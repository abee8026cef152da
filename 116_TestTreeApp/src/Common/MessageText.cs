namespace TestTreeApp.Common
{
    /// <summary>
    /// The plant updater's message (keys translated through the language file) and the connection
    /// kind it writes on the assemblies it refreshes.
    /// </summary>
    public static class MessageText
    {
        public const string LanleTroConnection = "LanleTroConnection";
        public const string AplicationAutoUpdateShapes = "AplicationAutoUpdateShapes";
        public const string SelectedElements = ":";
        public const string LineScatterFamilyLoadFromFile = "Id";
    }
}
