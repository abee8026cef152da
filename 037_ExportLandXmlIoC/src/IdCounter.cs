namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// Numbers the pick items of a run, from 1; each start begins again.
/// </summary>
internal static class IdCounter
{
    private static int _last;

    public static int Next() => ++_last;

    public static void Reset() => _last = 0;
}
