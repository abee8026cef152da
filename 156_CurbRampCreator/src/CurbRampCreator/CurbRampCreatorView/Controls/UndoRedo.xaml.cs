/*
 * Turns undo and redo button and drop-down clicks into a request stored in ApplicationSettings,
 * made of a step count and an UndoRedoMode, and then calls WindowHandler.CancelSelection. The
 * drop-down handlers use a menu item's position in undoControl or redoControl, so the order of
 * items in those lists decides how many steps a choice means. The hover handlers paint the hovered
 * item together with every MenuItem before it, which shows the whole range that would be applied,
 * and they clear that range when the mouse leaves. The cancel items paint the full list instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CurbRampCreator.Handlers;
using CurbRampCreator.PressKeyNS;

namespace CurbRampCreator.CurbRampCreatorView.Controls
{
    /// <summary>
    /// Логика взаимодействия для UndoRedo.xaml
    /// </summary>
    public partial class UndoRedo
    {
        /// <summary>
        /// Localized header for the cancel entry. It is static, so it is re-read from Localizer
        /// each time an UndoRedo is constructed, and all instances share it.
        /// </summary>
        public static string CancelString;

        public UndoRedo()
        {
            CancelString = Localizer.Translate(nameof(FunctionEnum.MENU_CancelExecuteCommand));
            InitializeComponent();
        }

        public void undoControl_Click(object sender, RoutedEventArgs args)
        {
            // The plain button always asks for a single step. The count and the mode are both
            // stored before CancelSelection is called.
            ApplicationSettings.UndoRedoCount = 1;
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Undo;
            WindowHandler.CancelSelection();
        }

        public void redoControl_Click(object sender, RoutedEventArgs args)
        {
            // Same single-step request as the undo button, but in redo mode.
            ApplicationSettings.UndoRedoCount = 1;
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Redo;
            WindowHandler.CancelSelection();
        }

        public void UndoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // The hovered item and all items above it are highlighted, e.g. hovering the item at
            // index 2 paints indexes 0, 1 and 2. If the sender is not found, IndexOf gives -1 and
            // Take(0) paints nothing.
            int ind = undoControl.Items.IndexOf(sender as MenuItem);
            var allMenu = (undoControl.Items.OfType<MenuItem>().Take(ind + 1)).ToList();
            allMenu.ForEach(o => o.Background = (System.Windows.Media.Brush) FindResource("TextBoxOver"));
            allMenu.ForEach(o => o.BorderBrush = (System.Windows.Media.Brush) FindResource("TextBoxOverBorder"));
        }

        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int ind = undoControl.Items.IndexOf(sender as MenuItem);
            // Clears the same range that UndoMenuItem_MouseEnter painted, setting it back to
            // transparent.
            var allMenu = (undoControl.Items.OfType<MenuItem>().Take(ind + 1)).ToList();
            allMenu.ForEach(o => o.Background = System.Windows.Media.Brushes.Transparent);
            allMenu.ForEach(o => o.BorderBrush = System.Windows.Media.Brushes.Transparent);
        }

        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // Same range rule as the undo list, applied to redoControl.
            int ind = redoControl.Items.IndexOf(sender as MenuItem);
            var allMenu = (redoControl.Items.OfType<MenuItem>().Take(ind + 1)).ToList();
            allMenu.ForEach(o => o.Background = (System.Windows.Media.Brush) FindResource("TextBoxOver"));
            allMenu.ForEach(o => o.BorderBrush = (System.Windows.Media.Brush) FindResource("TextBoxOverBorder"));
        }

        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int ind = redoControl.Items.IndexOf(sender as MenuItem);
            var allMenu = (redoControl.Items.OfType<MenuItem>().Take(ind + 1)).ToList();
            allMenu.ForEach(o => o.Background = System.Windows.Media.Brushes.Transparent);
            allMenu.ForEach(o => o.BorderBrush = System.Windows.Media.Brushes.Transparent);
        }

        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int ind = undoControl.Items.IndexOf(sender as MenuItem);
            // The cancel item stands for the whole list, so every MenuItem is painted whatever the
            // hovered position is.
            var allMenu = (undoControl.Items.OfType<MenuItem>()).ToList();
            allMenu.ForEach(o => o.Background = (System.Windows.Media.Brush) FindResource("TextBoxOver"));
            allMenu.ForEach(o => o.BorderBrush = (System.Windows.Media.Brush) FindResource("TextBoxOverBorder"));

            //отмена
            var lastmenu = (undoControl.Items.OfType<MenuItem>()).Last();
            // On each hover, the last MenuItem in the list gets the localized cancel text as its
            // header.
            lastmenu.Header = CancelString;
        }

        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int ind = undoControl.Items.IndexOf(sender as MenuItem);
            // Resets every item, matching the full-list highlight of
            // UndoCancelMenuItem_MouseEnter.
            var allMenu = (undoControl.Items.OfType<MenuItem>()).ToList();
            allMenu.ForEach(o => o.Background = System.Windows.Media.Brushes.Transparent);
            allMenu.ForEach(o => o.BorderBrush = System.Windows.Media.Brushes.Transparent);
        }

        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int ind = redoControl.Items.IndexOf(sender as MenuItem);
            // Redo counterpart of the cancel hover: paints the whole redoControl list and retitles
            // its last item.
            var allMenu = (redoControl.Items.OfType<MenuItem>()).ToList();
            allMenu.ForEach(o => o.Background = (System.Windows.Media.Brush) FindResource("TextBoxOver"));
            allMenu.ForEach(o => o.BorderBrush = (System.Windows.Media.Brush) FindResource("TextBoxOverBorder"));

            //отмена
            var lastmenu = (redoControl.Items.OfType<MenuItem>()).Last();
            lastmenu.Header = CancelString;
        }

        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int ind = redoControl.Items.IndexOf(sender as MenuItem);
            var allMenu = (redoControl.Items.OfType<MenuItem>()).ToList();
            allMenu.ForEach(o => o.Background = System.Windows.Media.Brushes.Transparent);
            allMenu.ForEach(o => o.BorderBrush = System.Windows.Media.Brushes.Transparent);
        }

        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem MenuItem = sender as MenuItem;
            int ind = undoControl.Items.IndexOf(MenuItem);
            // The item's position maps to a step count: the item at index 0 asks for 1 step, and
            // the item at index 3 asks for 4 steps.
            ApplicationSettings.UndoRedoCount = ind + 1;
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Undo;
            WindowHandler.CancelSelection();
        }
        
        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            MenuItem MenuItem = sender as MenuItem;
            int ind = redoControl.Items.IndexOf(MenuItem);
            // Redo counterpart of UndoMenuItem_Click, using the item's position in redoControl.
            ApplicationSettings.UndoRedoCount = ind + 1;
            ApplicationSettings.UndoRedoMode = UndoRedoMode.Redo;
            WindowHandler.CancelSelection();
        }
    }
}
