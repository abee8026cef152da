using ResultingSurfaceIoC.Entities.SaveDialogNS;

/// <summary>
/// Implements ISaveDialog with no members of its own, so it can be supplied wherever that interface
/// is required.
/// </summary>
internal sealed class SaveDialogStub : ISaveDialog
{
}
