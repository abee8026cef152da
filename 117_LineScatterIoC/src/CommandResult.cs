namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The step the scatter window asked for last (WindowEventHandler.State): set by the window's view
/// models and controllers, and the mode each controller stands for.
/// </summary>
internal enum CommandResult
{
    None,
    Default,
    CreateNew,
    AssemblySelected,
    Edit,
    SketchMode,
    Succeeded
}
