using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Diagnostics;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pairs a classification kind with the element ids it applies to.
/// </summary>
internal sealed class ElementSelection
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ClassificationKind kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly IList<ElementId> elementIds;

    public ElementSelection(ClassificationKind a, IList<ElementId> b)
    {
        this.kind = a;
        // The list is kept as passed, so the caller and this object share it.
        this.elementIds = b;
    }

    /// <summary>
    /// Starts with an empty, writable list.
    /// </summary>
    public ElementSelection(ClassificationKind a) : this(a, new List<ElementId>())
    {
    }

    public ClassificationKind GetOwner()
    {
        return this.kind;
    }

    public IList<ElementId> GetElementIds()
    {
        return this.elementIds;
    }

    /// <summary>
    /// True when the selection holds elements and the document still holds every one of them.
    /// </summary>
    public bool HasElementsIn(Document document)
    {
        return this.elementIds.Any() && this.elementIds.All(id => document.GetElement(id) != null);
    }
}
