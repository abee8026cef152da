namespace AssemblyContentParameterSettings
{
    /// <summary>
    /// Texts the add-in uses as they are (colours, file names, the unset id) and the keys of the
    /// names it translates through <see cref="Localizer"/>.
    /// </summary>
    public static class HelperStrings
    {
        /// <summary>The id text of a parameter that has none; it is no number, so ParseToElementId leaves the id unset.</summary>
        public const string InvalidElementId = "InvalidElementId";

        // Colours of the parameter kinds in the parameter lists.
        public const string White = "White";
        public const string Gold = "Gold";
        public const string LightGreen = "LightGreen";
        public const string LightBlue = "LightBlue";

        // Names of the general type parameters.
        public const string FamilyNameLocale = "Family";
        public const string TypeNameLocale = "Type";
        public const string DescriptionLocale = "Description";
        public const string CostLocale = "Cost";
        public const string CommentsLocale = "Type Comments";
        public const string MarkLocale = "Type Mark";

        /// <summary>The family template, beside the add-in assembly, that the annotation family mode starts from.</summary>
        public const string TemplateFileForFamily = "AssemblyContentTag.rft";

        // Keys of the warning shown when a family other than the edited one is loaded.
        public const string Warning = "Warning";
        public const string FamilyCategoryType = "FamilyCategoryType";
    }
}
