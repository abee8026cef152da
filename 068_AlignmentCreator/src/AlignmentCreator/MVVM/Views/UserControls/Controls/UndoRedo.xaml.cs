/*
 * Shows undo and redo history as two drop-down lists of MenuItems and forwards the user's choice
 * to AlignmentStatesManager or DrawerStatesManager, chosen by whether the control's Tag text is
 * "Alignment" or "Drawer". UpdateUndoRedoControl rebuilds both lists from two state stacks: one
 * item per state, then a separator and a Cancel item. It then enables or dims each list depending
 * on whether its stack has entries. The buttons step one state, while clicking a list item steps
 * its position plus one, and the hover handlers color that same run of items so the user sees how
 * far the step will go.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.States;
using AlignmentCreator.Common.States.DrawerStates;
using AlignmentCreator.Common.States.AlignmentStates;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    /// <summary>
    /// UndoRedo.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UndoRedo : UserControl
    {
        /// <summary>
        /// Translated once, when the class is first used, and shared by every instance; both Cancel
        /// items and the Cancel hover handlers take their header from it.
        /// </summary>
        public static string CancelString = LocalizationHelper.TranslateString("Cancel");

        public UndoRedo()
        {
            InitializeComponent();
        }

        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag picks which states manager receives the call; any other Tag text makes the click
            // do nothing.
            if (Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Undo(1);
            }
            else if (Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Undo(1);
            }
        }

        private void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            if (Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Redo(1);
            }
            else if (Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Redo(1);
            }
        }

        /// <summary>
        /// Colors the hovered item and every item above it, which are the states a click on it
        /// would undo; for example, hovering index 2 takes three items.
        /// </summary>
        public void UndoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int currentItemIndex = undoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = undoControl.Items.OfType<MenuItem>().
                Take(currentItemIndex + 1).
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.StateSelectedBackgroundColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        /// <summary>
        /// Resets exactly the range MouseEnter colored, so both handlers must compute it the same
        /// way or items would stay highlighted.
        /// </summary>
        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int currentItemIndex = undoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = undoControl.Items.OfType<MenuItem>().
                Take(currentItemIndex + 1).
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.BackgroundFormColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        /// <summary>
        /// Redo version of the hover, matching the count RedoMenuItem_Click will redo.
        /// </summary>
        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int currentItemIndex = redoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = redoControl.Items.OfType<MenuItem>().
                Take(currentItemIndex + 1).
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.StateSelectedBackgroundColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int currentItemIndex = redoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = redoControl.Items.OfType<MenuItem>().
                Take(currentItemIndex + 1).
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.BackgroundFormColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        /// <summary>
        /// Colors every MenuItem in the undo list, including Cancel itself; OfType skips the
        /// Separator. It then writes CancelString onto the last MenuItem, which in a list built by
        /// UpdateUndoRedoControl is the Cancel item.
        /// </summary>
        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int currentItemIndex = undoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = undoControl.Items.OfType<MenuItem>().
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.StateSelectedBackgroundColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);

            undoControl.Items.OfType<MenuItem>().Last().Header = CancelString;
        }

        /// <summary>
        /// Resets every undo MenuItem to the form background; the Cancel header is left as set.
        /// </summary>
        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int currentItemIndex = undoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = undoControl.Items.OfType<MenuItem>().
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.BackgroundFormColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int currentItemIndex = redoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = redoControl.Items.OfType<MenuItem>().
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.StateSelectedBackgroundColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);

            redoControl.Items.OfType<MenuItem>().Last().Header = CancelString;
        }

        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int currentItemIndex = redoControl.Items.IndexOf(sender as MenuItem);

            var menuItems = redoControl.Items.OfType<MenuItem>().
                ToList();

            menuItems.ForEach(item => item.Background = VisualsColoringControl.BackgroundFormColor);
            menuItems.ForEach(item => item.Foreground = VisualsColoringControl.ListBoxItemForegroundColor);
        }

        /// <summary>
        /// Turns the clicked item's position into a step count: index 0, the newest state, undoes
        /// 1, and index 2 undoes 3.
        /// </summary>
        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            int index = undoControl.Items.IndexOf(sender as MenuItem) + 1;

            if (Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Undo(index);
            }
            else if (Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Undo(index);
            }
        }

        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            int index = redoControl.Items.IndexOf(sender as MenuItem) + 1;

            if (Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Redo(index);
            }
            else if (Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Redo(index);
            }
        }

        /// <summary>
        /// Clears both lists first so repeated calls do not pile up duplicate entries; each new
        /// item gets its own hover and click handlers.
        /// </summary>
        public void UpdateUndoRedoControl(System.Collections.Generic.Stack<State> undoStates, System.Collections.Generic.Stack<State> redoStates)
        {
            undoControl.Items.Clear();
            redoControl.Items.Clear();

            // A Stack enumerates from the top, so the newest state becomes item 0, which the
            // index-plus-one step count relies on.
            foreach (var state in undoStates)
            {
                var undoItem = new MenuItem
                {
                    Margin = new Thickness(-1, 0, 0, 0),
                    Header = state.StateName,
                    Background = ThemeBrushes.OffWhiteBrush,
                    Tag = "UndoItem"
                };

                undoItem.MouseEnter += UndoMenuItem_MouseEnter;
                undoItem.MouseLeave += UndoMenuItem_MouseLeave;
                // Routes this item's Click to UndoMenuItem_Click, which reads the step count from
                // the item's position.
                undoItem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(UndoMenuItem_Click));

                undoControl.Items.Add(undoItem);
            }

            // The separator and Cancel item are added even for an empty stack; the empty case is
            // handled by disabling the list instead.
            undoControl.Items.Add(new Separator() { Margin = new Thickness(-30, 2, 0, 0) });

            var undoItemCancel = new MenuItem
            {
                Margin = new Thickness(-1, 0, 0, 0),
                Header = CancelString,
                Background = ThemeBrushes.OffWhiteBrush,
                Tag = "CancelItem"
            };

            // Cancel gets hover handlers but no Click handler, so choosing it changes no state.
            undoItemCancel.MouseEnter += UndoCancelMenuItem_MouseEnter;
            undoItemCancel.MouseLeave += UndoCancelMenuItem_MouseLeave;

            undoControl.Items.Add(undoItemCancel);

            foreach (var redoState in redoStates)
            {
                var redoItem = new MenuItem
                {
                    Margin = new Thickness(1, 0, 0, 0),
                    Header = redoState.StateName,
                    Background = ThemeBrushes.OffWhiteBrush,
                    Tag = "UndoItem"
                };

                redoItem.MouseEnter += RedoMenuItem_MouseEnter;
                redoItem.MouseLeave += RedoMenuItem_MouseLeave;
                redoItem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(RedoMenuItem_Click));

                redoControl.Items.Add(redoItem);
            }

            redoControl.Items.Add(new Separator() { Margin = new Thickness(-30, 2, 0, 0) });

            var redoItemCancel = new MenuItem
            {
                Margin = new Thickness(1, 0, 0, 0),
                Header = CancelString,
                Background = ThemeBrushes.OffWhiteBrush,
                BorderBrush = ThemeBrushes.GrayBrush,
                Tag = "CancelItem"
            };

            redoItemCancel.MouseEnter += RedoCancelMenuItem_MouseEnter;
            redoItemCancel.MouseLeave += RedoCancelMenuItem_MouseLeave;

            redoControl.Items.Add(redoItemCancel);

            // An empty stack gives a disabled, dimmed list.
            ChangeVisualUndoRedoControl(undoStates.Any(), redoStates.Any());
        }

        /// <summary>
        /// Sets each list on its own: with no states it is disabled at 0.35 opacity, otherwise
        /// enabled at full opacity, so undo can be available while redo is not.
        /// </summary>
        public void ChangeVisualUndoRedoControl(bool undoStatesAny, bool redoStatesAny)
        {
            if (!undoStatesAny)
            {
                undoControl.IsEnabled = false;
                undoControl.Opacity = 0.35;
            }
            else
            {
                undoControl.IsEnabled = true;
                undoControl.Opacity = 1;
            }

            if (!redoStatesAny)
            {
                redoControl.IsEnabled = false;
                redoControl.Opacity = 0.35;
            }
            else
            {
                redoControl.IsEnabled = true;
                redoControl.Opacity = 1;
            }
        }
    }
}
