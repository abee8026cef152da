namespace TestTreeApp.Common
{
    /// <summary>
    /// The id of the plant and line updater.
    /// </summary>
    public static class UpdaterGuid
    {
        public const string UpdaterGuid_001 = "2a17e1db-2cb0-467b-aac2-0256514a9345";
    }
}
