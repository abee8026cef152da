namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The modifier key held during a single pick (Ctrl: Suppress, Shift: NotSuppress).
/// </summary>
internal enum PickModifier
{
    Standart,
    Suppress,
    NotSuppress
}
