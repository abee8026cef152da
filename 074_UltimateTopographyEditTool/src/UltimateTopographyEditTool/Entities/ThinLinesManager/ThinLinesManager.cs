/*
 * SetThin saves the current thin-lines setting and turns thin lines off; Restore writes the saved
 * value back. Call them as a pair, with SetThin first.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ThinLinesManager
{
    public class ThinLinesManager : IThinRestorable
    {
        private bool _state;

        public ThinLinesManager()
        {
        }

        public void SetThin()
        {
            _state = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled = false;
        }

        public void Restore()
        {
            ThinLinesOptions.AreThinLinesEnabled = _state;
        }
    }
}
