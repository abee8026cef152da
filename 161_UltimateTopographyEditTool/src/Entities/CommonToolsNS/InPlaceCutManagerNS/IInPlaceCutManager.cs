/*
 * IsEditSketchPossibleToLaunch returns a bool for an element, and RegisterMessage takes no
 * arguments.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS
{
    public interface IInPlaceCutManager
    {
        bool IsEditSketchPossibleToLaunch ( Element elem );
        void RegisterMessage ();
    }
}
