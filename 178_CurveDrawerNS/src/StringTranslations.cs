namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Texts that the drawer shows as they are written: Tr gives the text for the interface, deTr the
/// text as typed back by the user (both the text itself: the drawer keeps no table for them).
/// </summary>
internal static class StringTranslations
{
    public static string Tr(this string text) => text;

    public static string deTr(this string text) => text;
}
