/*
 * Public choice between shared and project-internal coordinates for alignments.
 */
namespace InsertCivilData.Common
{
    public enum AlignmentCoordinateSystem
    {
        Shared,
        ProjectInternal
    }
}
