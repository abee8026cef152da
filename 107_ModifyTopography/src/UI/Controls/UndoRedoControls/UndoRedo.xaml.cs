/*
 * Code-behind for an undo drop-down and a redo drop-down that pass clicks to the shared
 * ModifyTopographyStatesController as step counts, where menu index 0 means one step. Hover
 * handlers colour the items from the first one through the hovered one, showing how many commands
 * a click would cover. The cancel-item handlers colour the whole list and relabel its last item.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using ModifyTopography.UI.Windows.Primary;

namespace ModifyTopography.UI.Controls.UndoRedoControls
{
    /// <summary>
    /// Undo Redo Class, Позволяет подключать модуль отмены и возврата
    /// </summary>
    public partial class UndoRedo : UserControl
    {
        /// <summary>
        /// Evaluated once, when the class is first initialized, so every UndoRedo instance shares
        /// the same translated text for the key buttonContentCancel.
        /// </summary>
        public static string CancelString = Common.MLService.Translate("buttonContentCancel");

        public UndoRedo()
        {
            this.InitializeComponent();
        }

        //Click Undo Button (undo 1 command)
        public void undoControl_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            // The button itself always steps back exactly one command, the same count as choosing
            // the first undo menu item.
            Common.Entities.StateController.ModifyTopographyStatesController.Undo(1);
        }

        //Click Redo Button (redo 1 command)
        public void redoControl_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            Common.Entities.StateController.ModifyTopographyStatesController.Redo(1);
        }

        //Button Enter UndoMenu
        public void UndoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // IndexOf gives the hovered item's zero-based place; if sender is not a MenuItem the
            // cast yields null, IndexOf returns -1 and Take(0) selects nothing.
            var rank = undoControl.Items.IndexOf(sender as MenuItem);
            // Take(rank + 1) keeps the hovered item and every item above it; hovering the third
            // item gives rank 2 and highlights three items, the three commands a click would undo.
            var lisMenuItem = undoControl.Items.OfType<MenuItem>()
                .Take(rank + 1).ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor);
        }

        //Button Leave UndoMenu
        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var rank = undoControl.Items.IndexOf(sender as MenuItem);
            var lisMenuItem = undoControl.Items.OfType<MenuItem>()
                .Take(rank + 1).ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            // The border also gets the background colour, so a reset item shows no visible border.
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        //Button Enter Redo Menu
        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var rank = redoControl.Items.IndexOf(sender as MenuItem);
            // Same range as on the undo side: items from index 0 through the hovered one, which
            // are the ones a click would redo.
            var lisMenuItem = redoControl.Items.OfType<MenuItem>().Take(rank + 1).ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor);
        }

        //Button Leave RedoMenu
        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var rank = redoControl.Items.IndexOf(sender as MenuItem);
            var lisMenuItem = redoControl.Items.OfType<MenuItem>().Take(rank + 1).ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        //Button Enter Undo Menu
        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var rank = undoControl.Items.IndexOf(sender as MenuItem);
            // Unlike the per-item handlers there is no Take here, so every menu item in the undo
            // list is highlighted.
            var lisMenuItem = undoControl.Items.OfType<MenuItem>().ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor);
            var lastMenuItem = undoControl.Items.OfType<MenuItem>().Last();
            // The last item's header is overwritten with CancelString, and the leave handler does
            // not restore it, so the text stays after the pointer moves away.
            lastMenuItem.Header = CancelString;
        }

        //Button Leave Undo Menu
        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var rank = undoControl.Items.IndexOf(sender as MenuItem);
            // Resets every item in the list rather than a prefix, mirroring the enter handler.
            var lisMenuItem = undoControl.Items.OfType<MenuItem>().ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        //Button Enter Redo Menu
        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var rank = redoControl.Items.IndexOf(sender as MenuItem);
            var lisMenuItem = redoControl.Items.OfType<MenuItem>().ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor);
            var lastMenuItem = redoControl.Items.OfType<MenuItem>().Last();
            lastMenuItem.Header = CancelString;
        }

        //Button Leave Redo Menu
        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var rank = redoControl.Items.IndexOf(sender as MenuItem);
            var lisMenuItem = redoControl.Items.OfType<MenuItem>().ToList();
            lisMenuItem.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            lisMenuItem.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        //Botton Click Undo Menu
        public void UndoMenuItem_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            var menuItem = sender as MenuItem;
            // Example: clicking the item at index 4 gives rank 4 and asks the controller to undo
            // five commands at once.
            var rank = undoControl.Items.IndexOf(menuItem);
            //Undo command from 1 to position in undo menu
            Common.Entities.StateController.ModifyTopographyStatesController.Undo(rank + 1);
        }

        //Botton Click Redo Menu
        public void RedoMenuItem_Click(object sender, System.Windows.RoutedEventArgs args)
        {
            var menuItem = sender as MenuItem;
            // Same mapping for redo: index 0 redoes one command and index 2 redoes three.
            var rank = redoControl.Items.IndexOf(menuItem);
            //Redo command from 1 to position in redo menu
            Common.Entities.StateController.ModifyTopographyStatesController.Redo(rank + 1);
        }
    }
}
