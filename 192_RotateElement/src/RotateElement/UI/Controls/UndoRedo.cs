using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using RotateElement.Common.States;
using RotateElement.Properties;

namespace RotateElement.UI.Controls
{
    /// <summary>
    /// The undo and redo buttons of the rotation window. It holds the session's states: a button takes one step
    /// back or forward, is enabled while its stack has a step, and names that step in its tool tip.
    /// </summary>
    public class UndoRedo : UserControl
    {
        private readonly Button undoButton;

        private readonly Button redoButton;

        private StatesManager statesManager;

        public UndoRedo()
        {
            undoButton = new Button { Content = "\u21B6", Width = 28, IsEnabled = false };
            redoButton = new Button { Content = "\u21B7", Width = 28, IsEnabled = false };
            undoButton.Click += (sender, e) => GetStatesManager().Undo();
            redoButton.Click += (sender, e) => GetStatesManager().Redo();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(undoButton);
            panel.Children.Add(redoButton);
            Content = panel;
        }

        public StatesManager GetStatesManager()
        {
            return statesManager ?? (statesManager = new StatesManager(this));
        }

        public void UpdateUndoRedoControl(Stack<RotationState> undoStates, Stack<RotationState> redoStates)
        {
            undoButton.IsEnabled = undoStates.Any();
            undoButton.ToolTip = undoStates.FirstOrDefault()?.StateName;
            redoButton.IsEnabled = redoStates.Any();
            redoButton.ToolTip = redoStates.FirstOrDefault()?.StateName;
        }
    }
}
