/// <summary>
/// Holds one shared static label string, which any code can reassign.
/// </summary>
internal static class StringConstants
{
    public static string LabelText = "Railing : Arc";
}
