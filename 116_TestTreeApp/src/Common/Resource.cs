namespace TestTreeApp.Common
{
    /// <summary>
    /// The updaters' names and messages (keys translated through the language file), and the
    /// connection kind of a line scatter group.
    /// </summary>
    public static class Resource
    {
        public const string LineType_LineScatter = Constants.STRING_NUMBER_1;

        public const string Messages_Updater = "Messages_Updater";
        public const string Messages_Updater_Create = "Messages_Updater_Create";
        public const string Messages_Updater_Delete = "Messages_Updater_Delete";
        public const string Messages_Updater_Parameter = "Messages_Updater_Parameter";

        public const string ElementRelevant = "ElementRelevant";
        public const string DeleteShape = "DeleteShape";
    }
}
