using System.Collections.Generic;

/// <summary>
/// The transaction names the tool's classes start their edits under, by class name. No part holds
/// the names' texts, so each class's transaction is named by its class name.
/// </summary>
internal static class FilterTables
{
    public static readonly Dictionary<string, string> Filters = new Dictionary<string, string>
    {
        ["EditModeController"] = "EditModeController",
    };
}
