/// <summary>
/// How AlignmentSolidBuilder cuts the solid along the alignment: by its side faces.
/// </summary>
internal enum CutType
{
    SideFaceCut
}
