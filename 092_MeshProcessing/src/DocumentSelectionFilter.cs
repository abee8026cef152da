/*
 * Limits interactive picking: whole elements pass only when MarkStorage reports them as marked,
 * and references pass when any geometry object of the referenced element satisfies
 * IsSuitableGeometry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using MeshProcessing.Entities.TopoElementsNS;
using System.Linq;

internal sealed partial class DocumentSelectionFilter : ISelectionFilter
{
    private readonly MarkStorage _storage;
    private readonly Document _document;
    public DocumentSelectionFilter(Document document)
    {
        _document = document;
        _storage = new MarkStorage();
    }
    #region Implementation of ISelectionFilter

    public bool AllowElement(Element elem)
    {
        return _storage.IsMarked(elem);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // The geometry is read with default Options.
        return _document.GetElement(reference).get_Geometry(new Options()).Any(x => IsSuitableGeometry(x));
    }

    #endregion
}
