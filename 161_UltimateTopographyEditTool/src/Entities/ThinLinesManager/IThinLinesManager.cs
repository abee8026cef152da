/*
 * Two parameterless void calls: SetThin and Restore.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ThinLinesManager
{
    internal interface IThinLinesManager
    {
        void SetThin();
        void Restore();
    }
}
