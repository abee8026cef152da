using Autodesk.Revit.DB;

namespace AlignmentCreator.MVVM.ViewModels.EditModeViewModels
{
    /// <summary>
    /// An elevation reference taken from a level, so the edit panels can start on the levels.
    /// </summary>
    public class LevelElevationBase : ElevationBase
    {
        public LevelElevationBase(Level level) : base(level)
        {
        }
    }
}
