namespace PlantingFamilyManager.Constants
{
    /// <summary>Fixed names the manager uses for the host's files.</summary>
    public static class RevitConstants
    {
        public static class Main
        {
            public static class FileExt
            {
                /// <summary>The extension of a family file, without its dot.</summary>
                public const string Rfa = "rfa";
            }
        }
    }
}
