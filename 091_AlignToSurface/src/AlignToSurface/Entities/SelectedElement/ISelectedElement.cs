namespace AlignToSurface.Entities.SelectedElement
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    /// <summary>
    /// A picked host, shown highlighted while it is picked.
    /// </summary>
    public interface ISelectedElement
    {
        /// <summary>
        /// The pick.
        /// </summary>
        Reference Reference { get; }

        /// <summary>
        /// The hosts that come along with this one (a surface's sub-regions).
        /// </summary>
        IList<Reference> GetConnectedElementReferences();

        void Highlite(HighliteOptions options);

        void Unhighlite(HighliteOptions options);
    }
}
