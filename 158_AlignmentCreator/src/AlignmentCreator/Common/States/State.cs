/*
 * Base history entry for both undo managers, carrying only a display name, empty by default.
 */
namespace AlignmentCreator.Common.States
{
    public class State
    {
        #region Public Properties
        public string StateName { get; set; } = string.Empty;

        #endregion

        #region Constructor
        public State()
        {
        }
        #endregion
    }
}
