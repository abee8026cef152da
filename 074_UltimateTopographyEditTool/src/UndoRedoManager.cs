/*
 * Keeps undo and redo stacks of command items and reports whether each holds anything.
 * RunCommand(Document) must run first, because it creates both stacks and the other members use
 * them unchecked. The parameterless RunCommand and Abort each move one command between the stacks,
 * giving ServiceLocator.eof() false during the move and true after. Each then refreshes the
 * report, calls DisableUpdatersForElements and calls the binder.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Фасад для работы с Undo/Redo
/// </summary>
internal sealed partial class UndoRedoManager : IEditCommandRunner
{
    private readonly IPropertyBinder _uUndoRedoCommandExtractor;
    private Stack<ICommandItem> _commandsOnUndo;
    private Stack<ICommandItem> _commandsOnRedo;
    private CommandArgs _uUndoRedoExists;
    private Document _document;
    public UndoRedoManager(IPropertyBinder uUndoRedoCommandExtractor)
    {
        _uUndoRedoCommandExtractor = uUndoRedoCommandExtractor;
    }

    public void RunCommand(ICommandItem undoRedoCommand)
    {
        _commandsOnUndo.Push(undoRedoCommand);
        // A new command empties the redo stack, so commands moved there earlier can no longer come
        // back.
        _commandsOnRedo = new Stack<ICommandItem>();
        ExecuteCommandOnOutdatedElementsIdsExists();
    }

    public void RunCommand()
    {
        ExtractCommandOnUndo();
        ExecuteCommandOnOutdatedElementsIdsExists();
        DisableUpdatersForElements();
        ExtractMyComandOnRedo();
    }

    private void ExtractMyComandOnRedo()
    {
        _uUndoRedoCommandExtractor.__n1f07081e1746e12edba6b722();
    }

    private void ExtractCommandOnUndo()
    {
        // With an empty stack nothing moves, but the caller still refreshes the report and makes
        // its other calls.
        if (!_commandsOnUndo.Any()) {
            return;
        }
        var command = _commandsOnUndo.Pop();
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(false);
        // If this throws, the true call and the push below are skipped, leaving the command on
        // neither stack.
        command.__n36ee7a00106add6f21d674a3();
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(true);
        _commandsOnRedo.Push(command);
    }

    private void ExecuteCommandOnOutdatedElementsIdsExists()
    {
        // Nothing is reported until RunCommand(CommandArgs) supplies a target; bxl gets whether
        // undo holds items and bxm whether redo does.
        if (_uUndoRedoExists == null) {
            return;
        }
        _uUndoRedoExists.bxl(_commandsOnUndo.Any());
        _uUndoRedoExists.bxm(_commandsOnRedo.Any());
    }

    public void Abort()
    {
        ExtractCommondOnRedo();
        ExecuteCommandOnOutdatedElementsIdsExists();
        DisableUpdatersForElements();
        ExtractMyComandOnRedo();
    }

    private void ExtractCommondOnRedo()
    {
        if (!_commandsOnRedo.Any()) {
            return;
        }
        var command = _commandsOnRedo.Pop();
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(false);
        command.Undo();
        ServiceLocator.eof().__nf4f4bf3a1c15412a4984efe1(true);
        _commandsOnUndo.Push(command);
    }

    public void RunCommand(Document document)
    {
        _document = document;
        _commandsOnUndo = new Stack<ICommandItem>();
        _commandsOnRedo = new Stack<ICommandItem>();
    }

    public void RunCommand(CommandArgs uUndoRedoExists)
    {
        _uUndoRedoExists = uUndoRedoExists;
    }
}
