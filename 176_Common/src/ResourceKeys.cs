/// <summary>
/// Six public string keys, each read from StringTable once when the class is first used; the fields
/// are not readonly, so any code can replace them.
/// </summary>
internal static class ResourceKeys
{
    public static string FirstKey = StringTable.Get(-364298276);
    public static string SecondKey = StringTable.Get(-364298322);
    public static string ThirdKey = StringTable.Get(-364298312);
    public static string FourthKey = StringTable.Get(-364298358);
    public static string FifthKey = StringTable.Get(-364298348);
    public static string SixthKey = StringTable.Get(-364298394);
}
