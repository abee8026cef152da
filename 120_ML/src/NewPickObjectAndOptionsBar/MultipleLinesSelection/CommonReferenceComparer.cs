using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    /// <summary>
    /// Two references to one element (in the host or in the same linked element) are the same line of
    /// a chain.
    /// </summary>
    public class CommonReferenceComparer : IEqualityComparer<Reference>
    {
        public bool Equals(Reference x, Reference y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;
            return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
        }

        public int GetHashCode(Reference obj)
        {
            return obj.ElementId.GetHashCode() ^ obj.LinkedElementId.GetHashCode();
        }
    }
}
