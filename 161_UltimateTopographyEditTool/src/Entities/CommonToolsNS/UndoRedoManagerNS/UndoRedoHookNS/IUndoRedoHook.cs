/*
 * Register attaches to a UIApplication, and Unregister takes no arguments.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS.UndoRedoHookNS
{
    internal interface IUndoRedoHook
    {
        void Register(UIApplication uiApplication);

        void Unregister();
    }
}
