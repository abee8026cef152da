using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// An equality comparer for Revit Reference objects. It hands the equality decision to a shared
/// comparer service instead of comparing the Reference instances themselves.
/// </summary>
internal sealed class DelegatingReferenceComparer : IEqualityComparer<Reference>
{
    /// <summary>
    /// The service is fetched once, when the instance is created. Every later Equals call uses that
    /// same service.
    /// </summary>
    private IReferenceComparer _referenceComparer = ApplicationHost.GetReferenceComparer();

    public DelegatingReferenceComparer() { }

    /// <summary>
    /// Two references count as equal exactly when the service's Compare returns true. This may hold
    /// for distinct Reference instances, so equality here is not object identity.
    /// </summary>
    public bool Equals(Reference first, Reference second)
    {
        return _referenceComparer.Compare(first, second);
    }

    /// <summary>
    /// Every reference gets the same hash code. Equality is decided only by the service, and
    /// nothing shown here gives a hash that is guaranteed to match for references the service
    /// treats as equal. A constant value keeps any two equal references in the same bucket. In
    /// exchange, a HashSet or Dictionary using this comparer compares each new entry against all
    /// existing ones, so lookups grow linearly with the number of items.
    /// </summary>
    public int GetHashCode(Reference reference)
    {
        return 1;
    }
}
