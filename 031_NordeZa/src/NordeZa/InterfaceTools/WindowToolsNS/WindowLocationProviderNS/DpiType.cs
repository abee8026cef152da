/*
 * Lists the DPI kinds passed to the Windows GetDpiForMonitor call; the values 0, 1 and 2 match
 * that API's MONITOR_DPI_TYPE.
 */
namespace NordeZa.InterfaceTools.WindowToolsNS.WindowLocationProviderNS;

public enum DpiType {
    Effective = 0,
    Angular = 1,
    Raw = 2,
}
