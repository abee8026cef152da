namespace UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;

/// <summary>
/// The keys of the edit-type cycle's names: its deletion transaction and the external event.
/// </summary>
internal enum EditType
{
    transact_0,
    name_3
}
