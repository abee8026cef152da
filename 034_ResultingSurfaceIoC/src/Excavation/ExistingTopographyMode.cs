namespace Excavation;

/// <summary>
/// Matches the three choices in the existing topography dialog: ignore, join or modify.
/// </summary>
internal enum ExistingTopographyMode
{
  IgnoreExisting,
  ConnectToExisting,
  ModifyExisting
}
