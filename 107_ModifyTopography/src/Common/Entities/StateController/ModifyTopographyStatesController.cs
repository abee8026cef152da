/*
 * Keeps the undo and redo history of topography edits as two stacks of states in static fields
 * shared by the whole plugin. Add records a new edit. Undo and Redo move states between the stacks
 * and pick the active state. Each of these three rebuilds the undo and redo drop-down menus from
 * the stacks. Undo and Redo then lock the main window, switch off picking, and raise an external
 * event that applies ActiveState to the model. IsActiveState checks whether the element in the
 * model still matches the active state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.EditModes;
using ModifyTopography.Geometry;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using ModifyTopography.Extensions;
using ModifyTopography.Common.Settings;
using ModifyTopography.UI.Tools;
using ModifyTopography.UI.Controls.UndoRedoControls;

namespace ModifyTopography.Common.Entities.StateController
{
    static class ModifyTopographyStatesController
    {
        #region Fields
        public static Changes Changes = Changes.Absent;
        public static StateOfChanges StateOfChanges = StateOfChanges.RollbackChanges;
        /// <summary>
        /// ActiveState falls back to this when undoing empties UndoStates.
        /// </summary>
        public static ModifyTopographyState InitialState = null;
        public static ModifyTopographyState ActiveState = null;
        /// <summary>
        /// The top of UndoStates is the active state. RedoStates holds undone states, and the most
        /// recently undone one is on top.
        /// </summary>
        public static Stack<ModifyTopographyState> UndoStates = new Stack<ModifyTopographyState>();
        public static Stack<ModifyTopographyState> RedoStates = new Stack<ModifyTopographyState>();
        #endregion


        #region Methods
        /// <summary>
        /// Any new edit clears the redo history, so undone states can't be redone once something
        /// new is recorded.
        /// </summary>
        public static void Add(ModifyTopographyState modifyTopographyState)
        {
            RedoStates.Clear();
            UndoStates.Push(modifyTopographyState);
            ActiveState = modifyTopographyState;

            UpdateUndoRedoControl();
        }

        /// <summary>
        /// Asking for more steps than there are states stops quietly at the empty stack. The window
        /// stays disabled here even if nothing moved.
        /// </summary>
        public static void Undo(int steps = 1)
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;

            for (int i = 0; i < steps; i++)
            {
                if (UndoStates.Any())
                {
                    ModifyTopographyState last = UndoStates.Pop();
                    RedoStates.Push(last);
                    // Stack enumeration starts at the top, so this is the state now on top of
                    // UndoStates. An empty stack yields null, which makes InitialState the active
                    // state.
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            UpdateUndoRedoControl();
            PickObjectManager.IsEnabled = false;
            // The request returned by the raise is kept in settings. Applying the state is left to
            // StateChangeHandler, not done here.
            PluginSettings.ExternalEventRequest = StateChangeHandler.Instance.Raise();
        }

        public static void Redo(int steps = 1)
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;

            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    ModifyTopographyState last = RedoStates.Pop();
                    UndoStates.Push(last);
                    // After a push UndoStates is not empty, so the just-redone state becomes
                    // active.
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState is null)
                        ActiveState = InitialState;
                }
            }

            UpdateUndoRedoControl();
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = StateChangeHandler.Instance.Raise();
        }

        #region UpdateUndoRedoControl
        /// <summary>
        /// Rebuilds both menus from scratch on each call, so they always mirror the current stacks.
        /// Does nothing when no main window exists.
        /// </summary>
        private static void UpdateUndoRedoControl()
        {
            if (PluginSettings.PrimaryWindow is null)
                return;

            var undoRedoControl = PluginSettings.PrimaryWindow.undoRedoControl;
            undoRedoControl.undoControl.Items.Clear();
            undoRedoControl.redoControl.Items.Clear();
            MenuItem stateMenuItem, cancelMenuItem;

            // Items follow stack order, so the newest undo state comes first in the menu. Each
            // state item gets hover and click handlers.
            foreach (var item in UndoStates)
            {
                MenuItem undoMenuItem = new MenuItem()
                {
                    Header = item.StateName,
                    Style = undoRedoControl.FindResource("MenuItemStyle") as System.Windows.Style,
                    Tag = "StateMenuItem"
                };
                stateMenuItem = undoMenuItem;
                stateMenuItem.MouseEnter += undoRedoControl.UndoMenuItem_MouseEnter;
                stateMenuItem.MouseLeave += undoRedoControl.UndoMenuItem_MouseLeave;
                stateMenuItem.AddHandler(MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(undoRedoControl.UndoMenuItem_Click));
                undoRedoControl.undoControl.Items.Add(stateMenuItem);
            }

            undoRedoControl.undoControl.Items.Add(new System.Windows.Controls.Separator() { Margin = new System.Windows.Thickness(-30, 3, 0, 0), Style = undoRedoControl.FindResource("SeparatorStyle") as System.Windows.Style });

            // The cancel item ends each menu after a separator. It gets hover handlers only, and
            // the Tag value tells it apart from state items.
            MenuItem undoCancelMenuItem = new MenuItem()
            {
                Margin = new System.Windows.Thickness(0, 3, 0, 0),
                Header = UndoRedo.CancelString,
                Style = undoRedoControl.FindResource("MenuItemStyle") as System.Windows.Style,
                Tag = "CancelMenuItem"
            };
            cancelMenuItem = undoCancelMenuItem;
            cancelMenuItem.MouseEnter += undoRedoControl.UndoCancelMenuItem_MouseEnter;
            cancelMenuItem.MouseLeave += undoRedoControl.UndoCancelMenuItem_MouseLeave;
            undoRedoControl.undoControl.Items.Add(cancelMenuItem);

            foreach (var item in RedoStates)
            {
                MenuItem redoMenuItem = new MenuItem()
                {
                    Header = item.StateName,
                    Style = undoRedoControl.FindResource("MenuItemStyle") as System.Windows.Style,
                    Tag = "StateMenuItem"
                };
                stateMenuItem = redoMenuItem;
                stateMenuItem.MouseEnter += undoRedoControl.RedoMenuItem_MouseEnter;
                stateMenuItem.MouseLeave += undoRedoControl.RedoMenuItem_MouseLeave;
                stateMenuItem.AddHandler(MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(undoRedoControl.RedoMenuItem_Click));
                undoRedoControl.redoControl.Items.Add(stateMenuItem);
            }

            undoRedoControl.redoControl.Items.Add(new System.Windows.Controls.Separator() { Margin = new System.Windows.Thickness(-30, 3, 0, 0), Style = undoRedoControl.FindResource("SeparatorStyle") as System.Windows.Style });

            MenuItem redoCancelMenuItem = new MenuItem()
            {
                Margin = new System.Windows.Thickness(0, 3, 0, 0),
                Header = UndoRedo.CancelString,
                Style = undoRedoControl.FindResource("MenuItemStyle") as System.Windows.Style,
                Tag = "CancelMenuItem"
            };
            cancelMenuItem = redoCancelMenuItem;
            cancelMenuItem.MouseEnter += undoRedoControl.RedoCancelMenuItem_MouseEnter;
            cancelMenuItem.MouseLeave += undoRedoControl.RedoCancelMenuItem_MouseLeave;
            undoRedoControl.redoControl.Items.Add(cancelMenuItem);

            EditModeManager.ChangeVisualUndoRedoControl();
        }
        #endregion

        /// <summary>
        /// Without an active state the answer is always false.
        /// </summary>
        public static bool IsActiveState()
        {
            if (ActiveState is null)
                return false;

            List<XYZ> firstPoints = new List<XYZ>(), secondPoints = new List<XYZ>();

            // A valid topography surface is checked first, then a toposolid. If neither is valid,
            // firstPoints stays empty.
            if (TopoContainer.TopographySurface?.IsValidObject == true)
                firstPoints = TopoContainer.TopographySurface.GetPoints().ToList();

            else if (TopoContainer.Toposolid?.IsValidObject == true)
                firstPoints = ToposolidFunctions.GetToposolidVertices(TopoContainer.Toposolid).ToList();

            // Both point sets are deduplicated, rounded to 5 decimals and sorted by X, then Y,
            // then Z. Only the first nine are compared, so a change to points later in that order
            // does not change the result. Rounding makes values such as 1.000001 and 1.0000009
            // compare equal.
            firstPoints = firstPoints.DistinctXYZ().Select(x => x.Round(5)).OrderBy(x => x.X).ThenBy(x => x.Y).ThenBy(x => x.Z).Take(9).ToList();
            secondPoints = ActiveState.TopoElementMT.Points.DistinctXYZ().Select(x => x.Round(5)).OrderBy(x => x.X).ThenBy(x => x.Y).ThenBy(x => x.Z).Take(9).ToList();

            return firstPoints.IsEquals(secondPoints);
        }
        #endregion
    }
}
