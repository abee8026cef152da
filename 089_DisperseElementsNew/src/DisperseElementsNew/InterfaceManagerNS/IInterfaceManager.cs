using Autodesk.Revit.DB;

namespace DisperseElementsNew.InterfaceManagerNS
{
    public interface IInterfaceManager
    {
        void ResetToDefault(View view);
    }
}
