internal interface ICommandRunner
{
    /// <summary>
    /// Single entry point for running a command.
    /// </summary>
    void Execute();
}
