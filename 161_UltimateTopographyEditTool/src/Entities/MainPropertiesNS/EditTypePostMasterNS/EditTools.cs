namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;

/// <summary>
/// The names of the edit-type cycle. Their texts are hidden strings, which are not decoded here:
/// a name is its key as text.
/// </summary>
internal static class EditTools
{
    public static string GetName(EditType type) => type.ToString();
}
