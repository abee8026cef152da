/*
 * Equality comparer for Revit references that defers to an injected reference comparer.
 */
using System.Collections.Generic;

using DB = Autodesk.Revit.DB;

using CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS;

internal sealed class ReferenceEqualityComparer : IEqualityComparer<DB.Reference>
{
    private readonly IReferenceComparer referenceComparer;

    public bool Equals(DB.Reference x, DB.Reference y)
    {
        return referenceComparer.Compare(x, y);
    }

    public int GetHashCode(DB.Reference x)
    {
        // Constant, so references judged equal always hash alike; hashed collections then test
        // every entry with Equals.
        return 1;
    }
}
