using Autodesk.Revit.UI;

namespace PasteCurb.Services
{
    /// <summary>
    /// The tool's start (once, when the host starts) and its command.
    /// </summary>
    public interface IApplicationFacade
    {
        void Start(UIControlledApplication commandData);

        void PasteCurb(UIApplication commandData);
    }
}
