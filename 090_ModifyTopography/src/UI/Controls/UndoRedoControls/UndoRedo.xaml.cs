/*
 * Backs a WPF undo/redo control whose two menus, undoControl and redoControl, are declared in the
 * XAML and list steps that can be undone or redone. Clicking a button undoes or redoes a single
 * step through the static ModifyTopographyStatesController. Clicking a menu item passes its
 * position plus one, so every step from the top of the list down to that item is undone or redone
 * at once. Hover handlers paint the items from the top down to the hovered one with the
 * PrimaryWindowSettings highlight brushes and restore the default brush on leave, so the highlight
 * shows the range a click would apply. The cancel variants highlight every item and relabel the
 * last one with CancelString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms.VisualStyles;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.UI.Forms.State;
using ModifyTopography.UI.Forms.Dialogs;
using ModifyTopography.Common;
using Autodesk.Revit.UI;
using ModifyTopography.UI.Commands.Primary;
using Autodesk.Revit.DB;
using System.Windows.Media.Animation;
using ModifyTopography.UI.Forms.MandatoryInputs;
using ModifyTopography.UI.Windows.BasePoint;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.StateController;

namespace ModifyTopography.UI.Controls.UndoRedoControls
{
    /// <summary>
    /// Interaction logic for UndoRedo.xaml
    /// </summary>
    /// 
    public partial class UndoRedo : UserControl
    {
        /// <summary>
        /// Translated once, when the class is first used, and shared by every instance; the cancel
        /// hover handlers write it into the last menu item's header.
        /// </summary>
        public static string CancelString = MLService.Translate("buttonContentCancel");
        public UndoRedo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A button click always steps back by exactly one state, whichever menu items are listed.
        /// </summary>
        public void undoControl_Click(object sender, RoutedEventArgs args)
        {
            ModifyTopographyStatesController.Undo(1);
        }

        /// <summary>
        /// Mirror of the undo button: always one state forward.
        /// </summary>
        public void redoControl_Click(object sender, RoutedEventArgs args)
        {
            ModifyTopographyStatesController.Redo(1);
        }

        public void UndoMenuItem_MouseEnter (object sender, MouseEventArgs args)
        {
            // IndexOf gives the position among all Items, or -1 when sender is not in the list or
            // is not a MenuItem; -1 makes Take(0) return nothing, so no item is highlighted.
            int indexOfItem = undoControl.Items.IndexOf(sender as MenuItem);
            // Index i keeps the first i + 1 menu items; hovering the third item (index 2)
            // highlights items 0, 1 and 2, the same three steps UndoMenuItem_Click would undo.
            List<MenuItem> hoverItems = undoControl.Items.OfType<MenuItem>().Take(indexOfItem + 1).ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor); // x is each item.
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor); // x is each item.
        }

        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int indexOfItem = undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> hoverItems = undoControl.Items.OfType<MenuItem>().Take(indexOfItem + 1).ToList();
            // The border is also set to the default background brush so it blends into the
            // background once the highlight is removed.
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor); 
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        /// <summary>
        /// Same top-down highlighting as the undo menu, applied to the redo list.
        /// </summary>
        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int indexOfItem = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> hoverItems = redoControl.Items.OfType<MenuItem>().Take(indexOfItem + 1).ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor); 
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor); 
        }

        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int indexOfItem = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> hoverItems = redoControl.Items.OfType<MenuItem>().Take(indexOfItem + 1).ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int indexOfItem = undoControl.Items.IndexOf(sender as MenuItem);
            // Unlike the per-step handlers, no Take is applied, so every menu item in the list is
            // highlighted.
            List<MenuItem> hoverItems = undoControl.Items.OfType<MenuItem>().ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor); 

            // Cancel item.
            undoControl.Items.OfType<MenuItem>().Last().Header = CancelString;
        }

        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int indexOfItem = undoControl.Items.IndexOf(sender as MenuItem);
            // Resets the brushes on every item; the header set on mouse enter is left as
            // CancelString.
            List<MenuItem> hoverItems = undoControl.Items.OfType<MenuItem>().ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor);
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }

        /// <summary>
        /// Redo counterpart of UndoCancelMenuItem_MouseEnter, highlighting all redo items and
        /// relabelling the last one.
        /// </summary>
        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int indexOfItem = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> hoverItems = redoControl.Items.OfType<MenuItem>().ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.HighlightMenuItemsBackgroundColor);
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.HighlightMenuItemsBorderColor);

            // Cancel item.
            redoControl.Items.OfType<MenuItem>().Last().Header = CancelString;
        }

        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int indexOfItem = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> hoverItems = redoControl.Items.OfType<MenuItem>().ToList();
            hoverItems.ForEach(x => x.Background = PrimaryWindowSettings.DefaultBackgroundColor); 
            hoverItems.ForEach(x => x.BorderBrush = PrimaryWindowSettings.DefaultBackgroundColor);
        }
        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem currentItem = sender as MenuItem;
            int indexOfItem = undoControl.Items.IndexOf(currentItem);
            // The step count is the position plus one: clicking the first item (index 0) undoes
            // one state, and clicking the fourth (index 3) undoes four.
            ModifyTopographyStatesController.Undo(indexOfItem + 1);
        }
        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem currentItem = sender as MenuItem;
            int indexOfItem = redoControl.Items.IndexOf(currentItem);
            // Same counting as the undo click, so clicking the second item (index 1) redoes two
            // states.
            ModifyTopographyStatesController.Redo(indexOfItem + 1);
        }
    }
}
