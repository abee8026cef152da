/*
 * Enumerations for the scatter window's senders, placement choices, selection modes and UI modes.
 */
namespace DisperseElementsNew.Common
{
    public enum EscSender
    {
        User = 0,
        Apply = 1,
        Close = 2,
        Selection = 3
    }

    public enum PlacementType
    {
        Unknown = 0,
        Rectangular = 1,
        Triangular = 2,
        Dense = 3,
        Random = 4
    }

    public enum PlacingMethod
    {
        /// <summary>
        /// Numbered 1–3 to match PlacementType's Rectangular, Triangular and Dense members. No
        /// member is 0, so default(PlacingMethod) is unnamed.
        /// </summary>
        Rectangular = 1,
        Triangular = 2,
        Dense = 3
    }

    public enum ProjectSelectionMode
    {
        Surface = 0,
        Group = 1
    }

    public enum UIAreaScatterModes
    {
        DefaultMode = 0,
        SelectAssembly = 1,
        EditGroupMode = 2,
        CreateNewMode = 3
    }
}
