using System.Windows.Controls;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// One step of the scatter window (picking a model, editing it, editing its sketch): the event
/// handler runs the first step whose mode the window's last request (WindowEventHandler.State) asks for.
/// </summary>
internal abstract class CommandBase : IUserControlHost
{
    /// <summary>The mode this step stands for.</summary>
    public abstract CommandResult Mode();

    public abstract void ShowControl(UserControl panel);

    public abstract void Execute();

    /// <summary>Ends the step: frees the window for the next request.</summary>
    public abstract void CloseHost();

    /// <summary>
    /// A fresh window (None) and the default panel pick a model; a picked model and a new one open
    /// the edit mode (Succeeded); the edit panel's sketch request (Edit) opens the sketch mode.
    /// </summary>
    public static CommandResult ModeFor(CommandResult state)
    {
        switch (state)
        {
            case CommandResult.AssemblySelected:
            case CommandResult.CreateNew:
            case CommandResult.Succeeded:
                return CommandResult.Succeeded;
            case CommandResult.Edit:
            case CommandResult.SketchMode:
                return CommandResult.SketchMode;
            default:
                return CommandResult.Default;
        }
    }

    public bool IsReadyToStart() => ModeFor(WindowEventHandler.State) == Mode();

    public void OnTaskStart() => Execute();

    public void OnTaskComplete() => CloseHost();
}
