/*
 * Base type for undo/redo snapshots, carrying only a display name.
 */
namespace AlignmentCreator.Common.States
{
    public class State
    {
        private string stateName = string.Empty;

        public State()
        {

        }

        public string StateName { get => stateName; set => stateName = value; }
    }
}
