namespace WalEditorAdvanced
{
    /// <summary>
    /// The fixed Guids of the wall editor's updaters.
    /// </summary>
    internal static class GUID
    {
        /// <summary>
        /// No value is given anywhere: derived once from the name (the MD5 of "FamilyInstanceDeleteUpdaterGUID"),
        /// so it stays the same from run to run, as an updater id must.
        /// </summary>
        public const string FamilyInstanceDeleteUpdaterGUID = "55f55546-a681-736c-f47e-15ba5e936a19";
    }
}
