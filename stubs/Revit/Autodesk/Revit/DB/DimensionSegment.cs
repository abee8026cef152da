// Stand-in for the host (Revit API): one segment of a dimension, between two of its references.
namespace Autodesk.Revit.DB
{
    public class DimensionSegment
    {
        internal DimensionSegment(double? value)
        {
            Value = value;
        }

        /// <summary>The measured distance between the segment's two references.</summary>
        public double? Value { get; }
    }
}
