namespace AlignToSurface.Entities.HostElementsCollectorNS
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Finds the hosts that a view shows.
    /// </summary>
    public interface IHostElementsCollector
    {
        /// <summary>
        /// References to every host that the view shows, those of linked models included, each once.
        /// </summary>
        IList<Reference> GetHostReferences(View view);
    }
}
