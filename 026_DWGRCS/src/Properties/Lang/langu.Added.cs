namespace DWGRCS.Properties.Lang
{
    public partial class langu
    {
        public static string tdcad2Revit03 => ResourceManager.GetString("tdcad2Revit03", Culture);

        public static string txtAdjust => ResourceManager.GetString("txtAdjust", Culture);

        public static string txtAdjusted => ResourceManager.GetString("txtAdjusted", Culture);

        public static string txtCommandLinkCancel => ResourceManager.GetString("txtCommandLinkCancel", Culture);

        public static string txtCommandLinkIntrinsic => ResourceManager.GetString("txtCommandLinkIntrinsic", Culture);

        public static string txtParamMessage => ResourceManager.GetString("txtParamMessage", Culture);

        public static string txtWrongBlockTypeMessage => ResourceManager.GetString("txtWrongBlockTypeMessage", Culture);

        public static string txtWrongRevitName => ResourceManager.GetString("txtWrongRevitName", Culture);

        public static string txtWrongRevitNameCont => ResourceManager.GetString("txtWrongRevitNameCont", Culture);
    }
}
