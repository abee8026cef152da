using InsertCivilData.Common;

namespace InsertCivilData.AlignmentManagerNS
{
    /// <summary>
    /// The choice alignments are created from a civil XML file with: the coordinate system its points are read in.
    /// </summary>
    internal class AlignmentCreationOptions
    {
        public AlignmentCoordinateSystem CoordinateSystem { get; set; }
    }
}
