/*
 * Declares Start, which takes the Revit UIApplication and returns nothing.
 */
using Autodesk.Revit.UI;

namespace EnvTopo.Services
{
    public interface ITester
    {
        void Start(UIApplication uiApplication);
    }
}
