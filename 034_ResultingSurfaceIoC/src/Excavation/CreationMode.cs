namespace ResultingSurfaceIoC.Model; // 177 names this enum Model.CreationMode (034 held it as Excavation.ExistingTopographyMode)

/// <summary>
/// Matches the three choices in the existing topography dialog: ignore, join or modify.
/// </summary>
internal enum CreationMode
{
  IgnoreExisting,
  ConnectToExisting,
  ModifyExisting
}
