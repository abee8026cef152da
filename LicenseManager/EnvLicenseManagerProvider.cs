// The maker's licence library: there is no licence here, so every check refuses (no key, no bypass).
using Autodesk.Revit.UI;

namespace LicenseManager
{
    public class EnvLicenseManagerProvider
    {
        private static readonly EnvLicenseManagerProvider Instance = new EnvLicenseManagerProvider();

        private EnvLicenseManagerProvider() { }

        /// <summary>Ends a licence session without use; there is none to end.</summary>
        public void Cancel(UIApplication application, string assemblyPath) { }

        /// <summary>Ends a licence session after use; there is none to end.</summary>
        public void Finish(UIApplication application, string assemblyPath) { }

        public static EnvLicenseManagerProvider GetInstance() => Instance;

        /// <summary>Checks the licence before a tool starts: it always refuses, and the command stops here.</summary>
        public void Menu(UIApplication application, string assemblyPath) => Refuse();

        private static void Refuse() => throw new Autodesk.Revit.Exceptions.OperationCanceledException("No valid licence for this tool.");

        /// <summary>Takes the licence for one run: it always refuses.</summary>
        public void Run(UIApplication application, string assemblyPath) => Refuse();
    }
}
