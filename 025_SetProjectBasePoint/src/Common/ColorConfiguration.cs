namespace SetProjectBasePoint
{
    /// <summary>
    /// The label colours of the main window, as ColorConverter reads them.
    /// </summary>
    public static class ColorConfiguration
    {
        public const string CommonLightGrey = "#FFD3D3D3";
        public const string CommonRed = "#FFFF0000";
        public const string LightBlue = "#FFBAC2EF";
    }
}
