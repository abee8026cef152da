namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Text.RegularExpressions;

internal static class GroupExportHelpers {
    /// <summary>
    /// Returns 0 when the pattern does not match.
    /// </summary>
    private static int ExtractNumber(string text) {
        var match = Regex.Match(text, StringLookup.ke(726363458));
        return match.Success ? int.Parse(match.Value) : 0;
    }
}
