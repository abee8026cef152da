/// <summary>
/// The edit mode's hidden strings.
/// Their encrypted data is not in the program, so each returns its key as text.
/// </summary>
internal static class LanguageResource
{
    public static string AlertDialogCaption => "AlertDialogCaption";
    public static string ControlLineCreateAlert => "ControlLineCreateAlert";
    public static string ControlLinesElementMarkerSuffix => "ControlLinesElementMarkerSuffix";
    public static string ControlPointCount300Alert => "ControlPointCount300Alert";
    public static string ControlPointElementSelectionPrompt => "ControlPointElementSelectionPrompt";
    public static string ControlPointRemovalSelectionPrompt => "ControlPointRemovalSelectionPrompt";
    public static string TransactionName => "TransactionName";
    public static string VertexCount300Alert => "VertexCount300Alert";
    public static string VertexCreateAlert => "VertexCreateAlert";
    public static string VertexPointElementSelectionPrompt => "VertexPointElementSelectionPrompt";
    public static string VertexPointRemovalSelectionPrompt => "VertexPointRemovalSelectionPrompt";
}
