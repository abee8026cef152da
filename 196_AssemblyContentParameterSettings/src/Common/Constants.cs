namespace AssemblyContentParameterSettings.Common
{
    /// <summary>
    /// Fixed texts of the assembly content settings: the names the general parameters are stored
    /// under, the separator markers, the undo names, and the fields of the planting region storages.
    /// </summary>
    public static class Constants
    {
        // The names the general parameters are stored under (the keys of their translated names).
        public const string GENERALPARAMETERAMOUNT = "Amount";
        public const string GENERALPARAMETERFAMILY = "Family";
        public const string GENERALPARAMETERTYPE = "Type";
        public const string GENERALPARAMETERDESCRIPTION = "Description";
        public const string GENERALPARAMETERCOST = "Cost";
        public const string GENERALPARAMETERTYPECOMMENT = "Type Comments";
        public const string GENERALPARAMETERTYPEMARK = "Type Mark";

        /// <summary>The stored kind of the amount column that counts members: none, an empty entry.</summary>
        public const string GENERAL_PARAMETER_QUANTITY = "";

        // Separator markers that get tab padding in the content text.
        public const string EXCELDASHSEPARATOR = "_${QA}$_";
        public const string EXCELHASHSEPARATOR = "_${Q}$_";
        public const string EXCELOBLIQUESTROKESEPARATOR = "_${WQ}$_";

        // Colours of the name box when the custom name is refused.
        public const string REDCOLOR = "Red";
        public const string GRAYCOLOR = "Gray";

        /// <summary>The text a true flag is stored as (bool.ToString()).</summary>
        public const string TRUE = "True";

        /// <summary>The default tag family, beside the add-in assembly.</summary>
        public const string DefaultFamilyName = "AssemblyContentTag.rfa";

        // Names of the default settings' two columns.
        public const string AmountParameterName = GENERALPARAMETERAMOUNT;
        public const string TypeParameterName = GENERALPARAMETERTYPE;

        // The planting region storages that the planting region tool (TreeAreaOutline) writes: the
        // assembly's map of its regions, and the region's kind of comment, stored as that tool names
        // it (EnvCommentType.ToStringName): the assembly's name, or the assembly's content parameter.
        public const string EntityFullName = "PipeNets";
        public const string FieldName = "WhoDominates";
        public const string EntityFieldInstanceValue = "AssemblyName";
        public const string EntityFieldTypeValue = "Assembly.Content.";

        /// <summary>
        /// Undo names of the settings' transactions.
        /// </summary>
        public static class CommandNames
        {
            public const string ParameterCommandUndoGroupName = "Assembly parameter settings";
            public const string ParameterCommandTextKeyName = "Setting existing Assemblies";
        }
    }
}
