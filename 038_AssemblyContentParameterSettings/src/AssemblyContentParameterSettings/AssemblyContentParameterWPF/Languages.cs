namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF
{
    /// <summary>
    /// The settings window's messages in the current language, each translated through
    /// <see cref="Localizer"/> by its own name.
    /// </summary>
    public static class Languages
    {
        public static class CurrentLanguage
        {
            public static string Dialog_Input_Message_Assembly_Tag_Description => Localizer.Translate(nameof(Dialog_Input_Message_Assembly_Tag_Description));
            public static string Dialog_Message_Caption_Header => Localizer.Translate(nameof(Dialog_Message_Caption_Header));
            public static string Dialog_Message_Caption_WithoutParameter => Localizer.Translate(nameof(Dialog_Message_Caption_WithoutParameter));
            public static string Warning_Message_AssemblyTagNotSelected => Localizer.Translate(nameof(Warning_Message_AssemblyTagNotSelected));
            public static string Warning_Message_Caption => Localizer.Translate(nameof(Warning_Message_Caption));
            public static string Warning_Message_Incorrect_Parameter => Localizer.Translate(nameof(Warning_Message_Incorrect_Parameter));
            public static string Warning_Message_Repeated_Parameters => Localizer.Translate(nameof(Warning_Message_Repeated_Parameters));
        }
    }
}
