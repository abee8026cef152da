namespace AlignToSurface.Entities.SelectedElement
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// Makes the picked host of the kind that its reference names.
    /// </summary>
    public interface ISelectedElemFactory
    {
        ISelectedElement Create(Document doc, Reference reference);
    }
}
