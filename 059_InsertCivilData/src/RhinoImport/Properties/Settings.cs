namespace RhinoImport.Properties
{
    /// <summary>
    /// The setting that the import reads and its designer file does not hold: the name of the import's transactions.
    /// </summary>
    internal sealed partial class Settings
    {
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Rhino import")]
        public string transactionName => (string)this["transactionName"];
    }
}
