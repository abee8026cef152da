namespace AlignToSurface.Entities.Filters
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Selection;

    /// <summary>
    /// The filters of the elements to align and of their hosts.
    /// </summary>
    public interface IFilterFactory
    {
        /// <summary>
        /// The classes and categories that a host may be of; Init must have run.
        /// </summary>
        ElementFilter HostElementFilter { get; }

        /// <summary>
        /// Picks a host in the model or in a linked model.
        /// </summary>
        ISelectionFilter HostFilter();

        /// <summary>
        /// Sets the host classes up for the running version.
        /// </summary>
        void Init();

        /// <summary>
        /// Picks the elements to align.
        /// </summary>
        ISelectionFilter ScatterElementFilter();
    }
}
