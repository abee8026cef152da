namespace AlignToSurface.Services
{
    using Autodesk.Revit.UI;

    /// <summary>
    /// The tool's entry points: its start with the host, and a run of the alignment.
    /// </summary>
    public interface IApplicationFacade
    {
        /// <summary>
        /// Picks the elements to align, shows the window and lets the user choose the hosts.
        /// </summary>
        void AlignToSurface(UIApplication application);

        /// <summary>
        /// Reads the version, the texts and defines the warning, as the host starts.
        /// </summary>
        void Start(UIControlledApplication application);
    }
}
