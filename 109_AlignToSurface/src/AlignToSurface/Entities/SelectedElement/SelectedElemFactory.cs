/*
 * Chooses a highlighter for a picked reference. A reference into a linked model, a
 * TopographySurface, and any other element each get their own type.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace AlignToSurface.Entities.SelectedElement;

public partial class SelectedElemFactory : ISelectedElemFactory
{
    private Document doc;

    public ISelectedElement Create(Document doc, Reference reference)
    {
        // Stored in a field so GetSelecteElementType can resolve the reference; each call
        // overwrites it.
        this.doc = doc;
        return GetSelecteElementType(reference) switch
        {
            SelectionKind.RealTopography => new SelectedElementHighlighter(reference),
            SelectionKind.FamilyTopography => new SelectedElementHighlighter2(doc, reference),
            SelectionKind.RevitLinkTopography => new LinkedElementHighlighter(doc, reference),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private SelectionKind GetSelecteElementType(Reference reference)
    {
        // A valid LinkedElementId means the reference points into a link, so this test comes
        // before the element lookup.
        if (!reference.LinkedElementId.Equals(ElementId.InvalidElementId))
            return SelectionKind.RevitLinkTopography;
        if (doc.GetElement(reference) is TopographySurface)
            return SelectionKind.FamilyTopography;
        return SelectionKind.RealTopography;
    }
}
