/*
 * Keeps a static undo/redo history of topography states. Add pushes a new state, clears the redo
 * branch and makes the new state active. Undo and Redo move states between the two stacks and set
 * ActiveState to the top of the undo stack, or to InitialState when that stack is empty. They then
 * disable the primary window and PickObjectManager and raise StateChangeHandler to apply the
 * change. After every change the undo/redo menus are rebuilt. IsActiveState checks whether the
 * topography's current vertices match the active state.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes;
using ModifyTopography.UI.Controls.UndoRedoControls;
using ModifyTopography;
using System.Windows;
using System.Windows.Controls;
using ModifyTopography.Extensions;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using UIFrameworkServices;

using ModifyTopography.UI.Tools;
using ModifyTopography.Geometry;

namespace ModifyTopography.Common.Entities.StateController
{
    internal static class ModifyTopographyStatesController
    {
        /// <summary>
        /// Defines the changes to topo
        /// </summary>
        public static Changes Changes = Changes.Absent;

        /// <summary>
        /// Defines whether changes should be applied to the topo.
        /// </summary>
        public static StateOfChanges StateOfChanges = StateOfChanges.RollbackChanges;
        /// <summary>
        /// Represents the initial state of the topo.
        /// </summary>
        public static ModifyTopographyState InitialState = null;

        /// <summary>
        /// Represents the active state of the Topo instance.
        /// </summary>
        public static ModifyTopographyState ActiveState = null;

        /// <summary>
        /// The top of UndoStates is the active state, and a Stack enumerates from the top, so
        /// FirstOrDefault reads it without popping.
        /// </summary>
        public static Stack<ModifyTopographyState> UndoStates = new Stack<ModifyTopographyState>();
        public static Stack<ModifyTopographyState> RedoStates = new Stack<ModifyTopographyState>();

        public static void Add(ModifyTopographyState modifyTopographyState)
        {
            // Recording a new state drops every redoable state, because they branch from an older
            // point.
            RedoStates.Clear();
            UndoStates.Push(modifyTopographyState);
            ActiveState = modifyTopographyState;
            
            UpdateUndoRedoControl();
        }
        public static void Undo(int steps = 1)
        {
            // Uses PrimaryWindow with no null check, unlike UpdateUndoRedoControl.
            PluginSettings.PrimaryWindow.IsEnabled = false;
            for (int i = 0; i < steps; i++)
            {
                // Steps beyond the number of stored states are ignored. Zero or negative steps
                // change nothing, but the menus are still rebuilt and the event is still raised.
                if (UndoStates.Any())
                {
                    var state = UndoStates.Pop();
                    RedoStates.Push(state);
                    // Example: with undo stack C, B, A (top first), Undo(2) pops C and then B,
                    // leaving redo stack B, C, and A becomes active; one more Undo makes
                    // InitialState active.
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState == null)
                        ActiveState = InitialState;
                }
            }
            UpdateUndoRedoControl();
            PickObjectManager.IsEnabled = false;
            // Stores whatever the handler's Raise call returns in the plugin settings.
            PluginSettings.ExternalEventRequest = StateChangeHandler.Instance.Raise();
        }        
 

        public static void Redo(int steps = 1)
        {
            PluginSettings.PrimaryWindow.IsEnabled = false;
            for (int i = 0; i < steps; i++)
            {
                if (RedoStates.Any())
                {
                    var state = RedoStates.Pop();
                    UndoStates.Push(state);
                    // The state just pushed is now the top, so it becomes active.
                    ActiveState = UndoStates.FirstOrDefault();
                    if (ActiveState == null)
                        ActiveState = InitialState;
                }
            }
            UpdateUndoRedoControl();
            PickObjectManager.IsEnabled = false;
            PluginSettings.ExternalEventRequest = StateChangeHandler.Instance.Raise();
        }
        private static void UpdateUndoRedoControl()
        {
            // Without a window there is nothing to refresh, and that includes the EditModeManager
            // call at the end.
            if (PluginSettings.PrimaryWindow == null) return;
            var undoRedo = PluginSettings.PrimaryWindow.undoRedoControl;
            // Both menus are rebuilt from scratch on every call, so they always mirror the current
            // stacks.
            undoRedo.undoControl.Items.Clear();
            undoRedo.redoControl.Items.Clear();


            // Enumerating the stack lists the newest undo state first, followed by a separator and
            // a cancel entry.
            foreach (var item in UndoStates)
            {
                var menuItem = new MenuItem()
                {
                    Header = item.StateName,
                    Style = undoRedo.FindResource("MenuItemStyle") as Style,
                    Tag = "StateMenuItem"
                };
                menuItem.MouseEnter += undoRedo.UndoMenuItem_MouseEnter;
                menuItem.MouseLeave += undoRedo.UndoMenuItem_MouseLeave;
                menuItem.AddHandler(MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(undoRedo.UndoMenuItem_Click));
                undoRedo.undoControl.Items.Add(menuItem);
            }

            undoRedo.undoControl.Items.Add(new Separator { Margin = new System.Windows.Thickness(-30, 3, 0, 0), Style = undoRedo.FindResource("SeparatorStyle") as Style });            
            var cancelItem = new MenuItem()
            {
                Margin = new System.Windows.Thickness(0, 3, 0, 0),
                Header = UndoRedo.CancelString,
                Style = undoRedo.FindResource("MenuItemStyle") as Style,
                Tag = "CancelMenuItem"
            };
            cancelItem.MouseEnter += undoRedo.UndoCancelMenuItem_MouseEnter;
            cancelItem.MouseLeave += undoRedo.UndoCancelMenuItem_MouseLeave;
            undoRedo.undoControl.Items.Add(cancelItem);



            // The redo menu lists first the state that the next Redo would restore.
            foreach (var item in RedoStates)
            {
                var menuItem = new MenuItem()
                {
                    Header = item.StateName,
                    Style = undoRedo.FindResource("MenuItemStyle") as Style,
                    Tag = "StateMenuItem"
                };
                menuItem.MouseEnter += undoRedo.RedoMenuItem_MouseEnter;
                menuItem.MouseLeave += undoRedo.RedoMenuItem_MouseLeave;
                menuItem.AddHandler(MenuItem.ClickEvent, new System.Windows.RoutedEventHandler(undoRedo.RedoMenuItem_Click));
                undoRedo.redoControl.Items.Add(menuItem);
            }
            undoRedo.redoControl.Items.Add(new Separator { Margin = new System.Windows.Thickness(-30, 3, 0, 0), Style = undoRedo.FindResource("SeparatorStyle") as Style });
            var cancelItem1 = new MenuItem()
            {
                Margin = new System.Windows.Thickness(0, 3, 0, 0),
                Header = UndoRedo.CancelString,
                Style = undoRedo.FindResource("MenuItemStyle") as Style,
                Tag = "CancelMenuItem"
            };
            cancelItem1.MouseEnter += undoRedo.RedoCancelMenuItem_MouseEnter;
            cancelItem1.MouseLeave += undoRedo.RedoCancelMenuItem_MouseLeave;
            undoRedo.redoControl.Items.Add(cancelItem1);
            EditModeManager.ChangeVisualUndoRedoControl();
        }

        /// <summary>
        /// Returns false when there is no active state. Points come from the topography surface if
        /// it is valid, otherwise from the toposolid, otherwise the list is empty. Both sides are
        /// sorted, rounded to five decimals and de-duplicated with DistinctXYZ(9) in the same way
        /// before IsEquals compares them.
        /// </summary>
        public static bool IsActiveState()
        {
            if (ActiveState == null) return false;
            List<XYZ> vertices = new List<XYZ>();
            if (TopoContainer.TopographySurface?.IsValidObject ?? false)
                vertices = TopoContainer.TopographySurface.GetPoints().ToList();
            else if (TopoContainer.Toposolid?.IsValidObject ?? false)
                vertices = ToposolidFunctions.GetToposolidVertices(TopoContainer.Toposolid);

            vertices = vertices.OrderBy(x => x.X).ThenBy(x => x.Y).ThenBy(x => x.Z).Select(x => x.Round(5)).DistinctXYZ(9).ToList();

            var topoElementState = ActiveState.TopoElementMT.Points.OrderBy(x => x.X).ThenBy(x => x.Y).ThenBy(x => x.Z).Select(x => x.Round(5)).DistinctXYZ(9).ToList();

            return vertices.IsEquals(topoElementState);
        }
    }
}
