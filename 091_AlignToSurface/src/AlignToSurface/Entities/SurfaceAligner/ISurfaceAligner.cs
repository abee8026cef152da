namespace AlignToSurface.Entities.SurfaceAligner
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Sets elements onto the surfaces of their hosts.
    /// </summary>
    public interface ISurfaceAligner
    {
        /// <summary>
        /// Moves each element up or down onto the highest host surface at its plan position, plus the offset.
        /// </summary>
        void Align(Document document, IList<Element> elements, IList<Reference> hostReferences, double offset);
    }
}
