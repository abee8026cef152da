using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// References are equal when they point at the same element, and at the same linked element for a
/// reference into a link.
/// </summary>
internal sealed class ReferenceComparer2 : IEqualityComparer<Reference>
{
    private readonly Document _document;

    public ReferenceComparer2(Document document)
    {
        _document = document;
    }

    public bool Equals(Reference first, Reference second)
    {
        if (first is null || second is null)
            return ReferenceEquals(first, second);
        return first.ElementId.Equals(second.ElementId) && first.LinkedElementId.Equals(second.LinkedElementId);
    }

    public ReferenceComparer fn => Equals;

    public int GetHashCode(Reference reference) => reference.ElementId.GetHashCode() * 31 + reference.LinkedElementId.GetHashCode();
}
