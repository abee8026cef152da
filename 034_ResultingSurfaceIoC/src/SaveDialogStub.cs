namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using ResultingSurfaceIoC.Entities.SaveDialogNS;

/// <summary>
/// Implements ISaveDialog with no members of its own, so it can be supplied wherever that interface
/// is required.
/// </summary>
internal sealed class SaveDialogStub : ISaveDialog
{
}
