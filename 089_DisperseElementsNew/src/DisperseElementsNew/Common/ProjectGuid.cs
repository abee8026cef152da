namespace DisperseElementsNew.Common
{
    /// <summary>
    /// Fixed GUID strings that identify extensible-storage schemas and failure definitions.
    /// Changing one breaks the link to data already saved in projects, or to failures already
    /// registered.
    /// </summary>
    public static class ProjectGuid
    {
        #region Storage Guids

        /// <summary>
        /// The 2024 values are the target GUIDs that the storage updater maps the older schema
        /// GUIDs to.
        /// </summary>
        public static string ScatterGroupStorageGuid_2024 { get; } = "BA341BD0-528D-4E18-9553-E828EE38C9BB";
        public static string AdvancedScatterStorageGuid_2024 { get; } = "FCBB28DA-E704-4AE3-8A92-A485665F6EB3";

        public static string ScatterGroupStorageGuid { get; } = "A1B0D287-4F0C-4430-85E9-3077122CA527";
        public static string AdvancedScatterStorageGuid { get; } = "cda0f428-1e00-401a-b82c-4f29c691295f";

        /// <summary>
        /// The schema of the keep-inside-boundary flag (ScatterStorage) and its second GUID: the two old schema
        /// GUIDs of the tool's 2024 storage update that no other storage names.
        /// </summary>
        public static string RhinoPointKDGuid { get; } = "64A67DAB-FCBA-47A5-BB1D-31020D69CB75";
        public static string RhinoPointKDEmptyFamiliGuId { get; } = "E98BA09D-E6AB-44C2-8119-A0BD95D8EE92";

        #endregion

        #region Warnings
        /// <summary>
        /// Each string is parsed with new Guid at startup, so it must stay a valid GUID format.
        /// </summary>
        public static string HostDoesntExistWarningMessage { get; } = "bb39c1dc-c848-4d52-8fbd-d67573aab23e";
        public static string AllHostDoesntExistWarningMessage { get; } = "eb1c0c57-86c3-4673-b66a-9bc7da7f4f20";
        public static string GroupChangedWarningMessage { get; } = "4bd2c049-6a21-424e-97b2-bc6dc91e106f";
        #endregion

        #region Errors
        public static string LevelDoesntExistErrorMessage { get; } = "45440E92-25FD-44E0-85D5-6FD8666280D3";
        public static string ScatterElementDoesntExistErrorMessage { get; } = "bce66acb-6086-4fab-8869-a7a8b3727eb2";
        #endregion

        #region Information
        public static string TooMuchPointsWarningMessage { get; } = "76eaccc1-0048-4af2-be61-1c53d3a5b36f";
        public static string CantSelectedAreaMessage { get; } = "c449bf34-87b1-445d-acec-f497dc09a282";
        #endregion

        #region Names
        /// <summary>
        /// The names of the tool's external event and transactions, and the caption and separator of its
        /// error report; the texts are not in any part, so each is its key.
        /// </summary>
        public static string ExEventImpl { get; } = nameof(ExEventImpl);
        public static string StartStandardRectangleTransaction { get; } = nameof(StartStandardRectangleTransaction);
        public static string DeleteBaseElementTransaction { get; } = nameof(DeleteBaseElementTransaction);
        public static string ValidateFieldsTransaction { get; } = nameof(ValidateFieldsTransaction);
        public static string RelatedElementsIdsDeletingStartMethod { get; } = nameof(RelatedElementsIdsDeletingStartMethod);
        public static string ExceptionTaskName { get; } = nameof(ExceptionTaskName);
        public static string StackTrace { get; } = nameof(StackTrace);
        #endregion
    }
}
