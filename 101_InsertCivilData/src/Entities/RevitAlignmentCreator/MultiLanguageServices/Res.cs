namespace InsertCivilData.Entities.RevitAlignmentCreator.MultiLanguageServices
{
    /// <summary>
    /// The transition managers' translated messages. Their texts are resources the files do not
    /// hold, so each message is its key as text.
    /// </summary>
    internal static class Res
    {
        internal static class Str
        {
            public static string r_000000 => nameof(r_000000);
            public static string r_00009D => nameof(r_00009D);
            public static string r_0000B6 => nameof(r_0000B6);
            public static string r_0000B9 => nameof(r_0000B9);
        }
    }
}
