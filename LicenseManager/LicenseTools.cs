// The maker's licence library: the licence step a tool takes before it changes the model; there is no licence here, so it always refuses.
using Autodesk.Revit.UI;

namespace LicenseManager
{
    public class LicenseTools
    {
        /// <summary>Starts a licensed run: it always refuses (false), and the tool stops.</summary>
        public bool Start(UIApplication application) => false;
    }
}
