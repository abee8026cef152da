namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The fields of the document's stores the window reads and writes: the planting groups (in
/// SchemaStorage's Field0..Field9) and the window's last choices (in ExtensibleStorageHelper's
/// staringValue0..staringValue9). No part names them; these are the first field of each store.
/// </summary>
internal static class SettingsSerializer
{
    internal const string SchemaPlantingGroups = "Field0";

    internal const string SchemaSketchForm = "staringValue0";
}
