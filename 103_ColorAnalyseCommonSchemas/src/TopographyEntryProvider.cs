using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

/// <summary>
/// Сервис получения данных топоповерхности по ссылке на элемент, выбранный пользователем
/// </summary>
internal sealed class TopographyEntryProvider : IItemResolver
{
    public AnalysisSource CreateTopographyEntry(Document x, Reference y)
    {
        // For a link pick, the element comes from the link document and the transform maps link
        // coordinates into the host; for a host pick the transform is identity.
        var (sourceElement, transform) = GetElementWithTransform(x, y);
        var hostId = GetLinkInstanceUniqueId(x, y);
        // Anything other than a topography surface gives null, so callers must handle null.
        return sourceElement is TopographySurface topo ? new TopographySurfaceData(topo, transform, hostId) : null;
    }

    public AnalysisSource CreateTopographyEntryFromIds(Document x, string y, string linkUniqueId)
    {
        var reference = GetReference(x, y, linkUniqueId);
        return CreateTopographyEntry(x, reference);
    }

    AnalysisSource IItemResolver.ResolveItem(Document x, Reference y) => CreateTopographyEntry(x, y);

    AnalysisSource IItemResolver.ResolveItem(Document x, string y, string linkUniqueId) => CreateTopographyEntryFromIds(x, y, linkUniqueId);

    /// <summary>
    /// Сервис получения ссылки на элемент
    /// </summary>
    private Reference GetReference(Document x, string y, string z)
    {
        //если ссылка используется в файле Revit
        if (string.IsNullOrWhiteSpace(z))
        {
            // An empty or whitespace link id means the element lives in the host document itself.
            return new Reference(x.GetElement(y));
        }
        //если ссылка на Revit модель
        var link = x.GetElement(z) as RevitLinkInstance;
        // The element is taken from the link document and the reference is turned back into a link
        // reference, so it resolves the same way as a user pick through the link.
        return new Reference(link.GetLinkDocument().GetElement(y))
            .CreateLinkReference(link);

    }

    /// <summary>
    ///  Ид связанного экземпляра RevitLinkInstance, на который указывает ссылка
    /// </summary>
    private string GetLinkInstanceUniqueId(Document host, Reference reference)
    {
        if (host.GetElement(reference) is RevitLinkInstance linkInstance)
        {
            return linkInstance.UniqueId;
        }

        // Host elements get an empty string, which GetReference reads as "not linked".
        return string.Empty;
    }

    /// <summary>
    /// Сервис получения элемента по ссылке и трансформации его относительно файла Revit, в котором происходит текущая операция
    /// * Необходимо для корректной работы с элементами из Link
    /// </summary>
    private (Element element, Transform transform) GetElementWithTransform(Document document, Reference reference)
    {
        //получить элемент по ссылке относительно текущего файла
        var element = document.GetElement(reference);
        //если ссылка не указывает на файл RevitLink
        if (!(element is RevitLinkInstance linkInstance))
        {
            return (element, Transform.Identity);

        }

        var linkDocument = linkInstance.GetLinkDocument();
        // A pick through a link resolves in the host to the link instance, so the reference must
        // be converted to reach the element inside the link.
        var linksReference = reference.CreateReferenceInLink();
        return (linkDocument.GetElement(linksReference), linkInstance.GetTotalTransform());
    }
}
