namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names

/// <summary>
/// How a surface is built from a picked element.
/// </summary>
internal enum SurfaceCreateMode
{
    Invalid,
    Host,
    DirectShape
}
