/*
 * Turns off Revit's thin-lines display option and remembers the value it had before. Restore
 * writes that saved value back, so SetThin should run first.
 */
namespace UltimateTopographyEditTool.Entities.ThinLinesManager
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using UltimateTopographyEditTool.Entities.ThinLinesManager;

    public class ThinLinesManager : IThinLinesManager
    {
        /// <summary>
        /// Starts false, so calling Restore without SetThin turns the option off.
        /// </summary>
        private bool prevThinLinesValue = false;

        public ThinLinesManager()
        { }

        public void SetThin()
        {
            prevThinLinesValue = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled = false;
        }

        public void Restore()
        {
            ThinLinesOptions.AreThinLinesEnabled = prevThinLinesValue;
        }
    }
}
