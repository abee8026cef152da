namespace AlignToSurface.Entities.Messages.NotAllElementsFoundHostMessageNS
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// The warning that elements were left where they are, for want of a host.
    /// </summary>
    public interface INotAllElementsFoundHostMessage
    {
        /// <summary>
        /// Defines the warning; the host takes definitions only while the application starts.
        /// </summary>
        void Init();

        /// <summary>
        /// Posts the warning to the document.
        /// </summary>
        void Post(Document document);
    }
}
