/*
 * Forces Revit's thin-lines view option on and later puts back the value that was saved just
 * before.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ThinLinesManager
{
    public class ThinLinesManager : IThinLinesManager
    {
        bool _iniValue;

        public void SetThin()
        {
            _iniValue = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled=true;
        }

        public void Restore()
        {
            // If this is called before any SetThin, thin lines are turned off, because the saved
            // field starts as false.
            ThinLinesOptions.AreThinLinesEnabled = _iniValue;
        }
    }
}
