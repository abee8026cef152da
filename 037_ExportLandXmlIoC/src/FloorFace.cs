namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// The face of a slab a surface is taken from.
/// </summary>
internal enum FloorFace
{
    Top,
    Bottom
}
