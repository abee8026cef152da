namespace LinkLang
{
    /// <summary>
    /// The maker's language table of the wall layout window (050_VALRARO): each text by its key. The
    /// language tables are not shipped, so a key comes back as its text ("L_B001").
    /// </summary>
    public static class l
    {
        public static string L_B001 => nameof(L_B001).Localize();
        public static string L_B002 => nameof(L_B002).Localize();
        public static string L_Bottom_Of_Designed_Wall => nameof(L_Bottom_Of_Designed_Wall).Localize();
        public static string L_Centimeter_Symbol => nameof(L_Centimeter_Symbol).Localize();
        public static string L_Decimeter_Symbol => nameof(L_Decimeter_Symbol).Localize();
        public static string L_Elevation_Base => nameof(L_Elevation_Base).Localize();
        public static string L_Foot_Symbol => nameof(L_Foot_Symbol).Localize();
        public static string L_Level_Specified => nameof(L_Level_Specified).Localize();
        public static string L_Meter_Symbol => nameof(L_Meter_Symbol).Localize();
        public static string L_Millimeter_Symbol => nameof(L_Millimeter_Symbol).Localize();
        public static string L_T045_Persistent_Wall_Layout => nameof(L_T045_Persistent_Wall_Layout).Localize();
        public static string L_T071_Create_Exterior_Wall_Layout => nameof(L_T071_Create_Exterior_Wall_Layout).Localize();
        public static string L_T078_Dialog_Title_New => nameof(L_T078_Dialog_Title_New).Localize();
        public static string L_T079_Dialog_Message_New => nameof(L_T079_Dialog_Message_New).Localize();
        public static string L_Top_Of_Designed_Wall => nameof(L_Top_Of_Designed_Wall).Localize();
        public static string T004_Save_Vertical_Scale => nameof(T004_Save_Vertical_Scale).Localize();
        public static string T006_Do_Transaction => nameof(T006_Do_Transaction).Localize();
        public static string T007_Write_Data_To_Storage => nameof(T007_Write_Data_To_Storage).Localize();

        /// <summary>
        /// The text of the key in the current language: the key itself, as no table is shipped.
        /// </summary>
        public static string Localize(this string key) => key;
    }
}
