namespace DisperseElementsNew.Dir.LanguageHelper
{
    /// <summary>
    /// The texts of the family mix window's prompts and dialogs. The language file that holds them
    /// is not shipped, so each comes back as its key.
    /// </summary>
    public static class ApiLanguageHelper
    {
        public static string AddContainerFamilies => nameof(AddContainerFamilies);

        public static string AddSelectedFamilyOnly => nameof(AddSelectedFamilyOnly);

        public static string ElementInContainerQuestion => nameof(ElementInContainerQuestion);

        public static string Information => nameof(Information);

        public static string NoPlantingGroupExists => nameof(NoPlantingGroupExists);

        public static string PickElementPrompt => nameof(PickElementPrompt);

        public static string ReplaceWithContainerFamilies => nameof(ReplaceWithContainerFamilies);
    }
}
