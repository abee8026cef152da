/*
 * Resets the interface to its defaults for a Revit view.
 */
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB;

namespace DisperseElementsNew.InterfaceManagerNS
{
    public interface IInterfaceManager
    {
        void ResetToDefault(View view);
    }
}
