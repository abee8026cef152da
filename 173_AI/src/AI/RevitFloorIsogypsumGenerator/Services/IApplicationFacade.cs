using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Services
{
    /// <summary>
    /// The generator's entry point, which the application starts.
    /// </summary>
    public interface IApplicationFacade
    {
        /// <summary>
        /// Runs once, at the host's start: what needs the start (failure definitions, updaters) is made then.
        /// </summary>
        void Start(UIControlledApplication application);
    }
}
