namespace AlignToSurface.Entities.ExtensibleStorage
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// The offset from the surface kept with a project.
    /// </summary>
    public interface IOffetStorage
    {
        /// <summary>
        /// The offset kept with the document, or 0 when it keeps none.
        /// </summary>
        double Get(Document document);
    }
}
