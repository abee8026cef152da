namespace DWGR
{
    /// <summary>
    /// The Visual Basic application services the tool reads files through (My.Computer).
    /// </summary>
    internal static class AppServices
    {
        internal static Microsoft.VisualBasic.Devices.Computer Computer { get; } = new Microsoft.VisualBasic.Devices.Computer();
    }
}
