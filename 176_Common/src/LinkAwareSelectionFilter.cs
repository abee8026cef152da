using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Data;

/// <summary>
/// Класс, выполняющий фильтрацию имеющихся на сцене элементов.
/// </summary>
internal sealed class LinkAwareSelectionFilter : ISelectionFilter
{
    private Document _hostDoc;

    public bool AllowElement(Element elem)
    {
        if (elem is RevitLinkInstance rli)
        {
            // Remembers the document of the last link instance passed through AllowElement; later
            // linked references are resolved against it.
            _hostDoc = rli.GetLinkDocument();
            return true;
        }

        return HostElementFilter.PassesFilter(elem);
    }

    /// <summary>
    /// References from the main document always pass; only linked references are filtered.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ _)
    {
        // Если источник из главного документа.
        if (reference.LinkedElementId.Equals(ElementId.InvalidElementId))
            return true;


        // Is null if no link instance was seen yet, and then the result depends on how the filters
        // treat null.
        var linkedElem = _hostDoc?.GetElement(reference.LinkedElementId);

        // Помимо фильтрации категорий на хосте делаем фильтрацию на категорию хоста в других дисциплинах.
        return HostElementFilter.PassesFilter(linkedElem) ||
               ScatterGroupOrAssemblyFilter.PassesFilter(linkedElem);
    }
}
