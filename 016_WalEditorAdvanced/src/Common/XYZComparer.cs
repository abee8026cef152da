using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.Common;

/// <summary>
/// Points within the document's short-curve tolerance count as equal (a curve between them could not be built).
/// </summary>
internal class XYZComparer : IEqualityComparer<XYZ>
{
    private readonly Document _doc;

    public XYZComparer(Document doc)
    {
        _doc = doc;
    }

    public bool Equals(XYZ x, XYZ y) => !DistanceChecks.IsBeyondTolerance(_doc, x, y);

    /// <summary>Equality is by tolerance, so every point shares one bucket.</summary>
    public int GetHashCode(XYZ obj) => 0;
}
