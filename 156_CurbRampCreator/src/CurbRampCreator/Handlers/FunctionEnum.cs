namespace CurbRampCreator.Handlers
{
    /// <summary>
    /// The keys of the window's translated texts (Localizer.Translate takes their names).
    /// </summary>
    public enum FunctionEnum
    {
        MENU_CancelExecuteCommand,
        MESSAGE_SolutionNotFound1,
        MESSAGE_SolutionNotFound2
    }
}
