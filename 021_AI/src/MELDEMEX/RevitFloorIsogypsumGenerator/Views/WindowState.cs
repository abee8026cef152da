/*
 * Lists the window states: none, OK pressed, or cancel pressed.
 */
namespace AI.RevitFloorIsogypsumGenerator.Views
{
    public enum WindowState
    {
        /// <summary>
        /// As the first member, None is the enum's default value of zero.
        /// </summary>
        None,
        IsOkPressed,
        IsCancelPressed
    }
}
