/*
 * Undo/redo toolbar whose drop-down lists are rebuilt from two state stacks by
 * UpdateUndoRedoControl, and whose clicks go to AlignmentStatesManager or DrawerStatesManager
 * depending on whether the control's Tag reads "Alignment" or "Drawer". Each list holds one
 * MenuItem per state, then a separator, then a cancel item. Clicking the nth state item undoes or
 * redoes n steps. Hover handlers highlight every item from the top down to the hovered one,
 * showing which steps that click would cover. After each rebuild, an empty list is shown disabled
 * and faded.
 */
using AlignmentCreator.Common.States;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.States.DrawerStates;
using AlignmentCreator.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using UndoRedoControl;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    /// <summary>
    /// Логика взаимодействия для UndoRedo.xaml
    /// </summary>
    public partial class UndoRedo : UserControl
    {
        public UndoRedo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Header text for the cancel entry at the end of both lists, read once from the localizer
        /// when the type is first used.
        /// </summary>
        public static string CancelString = Localizer.GetLocalizedText(nameof(LocalizedStrings.UndoRedoCancel));

        /// <summary>
        /// Single-step undo; a Tag other than "Alignment" or "Drawer" does nothing.
        /// </summary>
        private void btnUndoControl_Click(object sender, RoutedEventArgs e)
        {
            if (this.Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Undo(1);
            }
            else if (this.Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Undo(1);
            }
        }
        /// <summary>
        /// Single-step redo, routed by Tag in the same way as undo.
        /// </summary>
        private void btnRedoControl_Click(object sender, RoutedEventArgs e)
        {
            if (this.Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Redo(1);
            }
            else if (this.Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Redo(1);
            }
        }

        /// <summary>
        /// Highlights the hovered item and every item above it. Example: items [s3, s2, s1,
        /// separator, cancel]; hovering s2 gives index 1, so Take(2) colours s3 and s2.
        /// </summary>
        public void UndoMenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menus.ForEach(x => x.Background = Brushes.DarkSeaGreen);
            menus.ForEach(x => x.BorderBrush = Brushes.Green);
        }

        /// <summary>
        /// Restores white and dark gray on the same top-down range that the matching MouseEnter
        /// coloured.
        /// </summary>
        public void UndoMenuItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menus.ForEach(x => x.Background = Brushes.White);
            menus.ForEach(x => x.BorderBrush = Brushes.DarkGray);
        }

        /// <summary>
        /// Same top-down highlighting as for undo, applied to the redo list.
        /// </summary>
        public void RedoMenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menus.ForEach(x => x.Background = Brushes.DarkSeaGreen);
            menus.ForEach(x => x.BorderBrush = Brushes.Green);
        }

        public void RedoMenuItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menus.ForEach(x => x.Background = Brushes.White);
            menus.ForEach(x => x.BorderBrush = Brushes.DarkGray);
        }

        /// <summary>
        /// Colours every MenuItem red, including the cancel item, and sets the last MenuItem's
        /// header (the cancel entry) back to CancelString.
        /// </summary>
        public void UndoCancelMenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = undoControl.Items.OfType<MenuItem>().ToList();
            menus.ForEach(x => x.Background = Brushes.IndianRed);
            menus.ForEach(x => x.BorderBrush = Brushes.Red);
            ((MenuItem)undoControl.Items.OfType<MenuItem>().Last()).Header = CancelString;
        }

        /// <summary>
        /// Resets every MenuItem in the undo list to white with a dark gray border.
        /// </summary>
        public void UndoCancelMenuItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = undoControl.Items.OfType<MenuItem>().ToList();
            menus.ForEach(x => x.Background = Brushes.White);
            menus.ForEach(x => x.BorderBrush = Brushes.DarkGray);
        }

        /// <summary>
        /// Redo-side counterpart of the undo cancel hover: every item turns red and the last
        /// MenuItem gets the CancelString header.
        /// </summary>
        public void RedoCancelMenuItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = redoControl.Items.OfType<MenuItem>().ToList();
            menus.ForEach(x => x.Background = Brushes.IndianRed);
            menus.ForEach(x => x.BorderBrush = Brushes.Red);
            ((MenuItem)redoControl.Items.OfType<MenuItem>().Last()).Header = CancelString;
        }

        /// <summary>
        /// Resets every MenuItem in the redo list to white with a dark gray border.
        /// </summary>
        public void RedoCancelMenuItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menus = redoControl.Items.OfType<MenuItem>().ToList();
            menus.ForEach(x => x.Background = Brushes.White);
            menus.ForEach(x => x.BorderBrush = Brushes.DarkGray);
        }



        /// <summary>
        /// Undoes as many steps as the clicked item's position in the list.
        /// </summary>
        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            // The separator and cancel entry come after the state items, so the index counts state
            // items only. Example: clicking the third item gives index 2, so num is 3.
            int num = undoControl.Items.IndexOf(sender as MenuItem) + 1; 
            if (this.Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Undo(num);
            }
            else if (this.Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Undo(num);
            }
        }
        /// <summary>
        /// Redoes as many steps as the clicked item's 1-based position in the redo list.
        /// </summary>
        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            var num = redoControl.Items.IndexOf(sender as MenuItem) + 1;
            if (this.Tag.ToString().Equals("Alignment"))
            {
                AlignmentStatesManager.Redo(num);
            }
            else if (this.Tag.ToString().Equals("Drawer"))
            {
                DrawerStatesManager.Redo(num);
            }
        }

        /// <summary>
        /// Rebuilds both lists from scratch. A Stack enumerates from its top, so the most recent
        /// state comes first and matches the n-step click counting.
        /// </summary>
        public void UpdateUndoRedoControl(Stack<State> undoStates, Stack<State> redoStates)
        {

            // Clearing undo control
            undoControl.Items.Clear();
            // Both lists are cleared before refilling, so earlier items and their handlers are
            // dropped instead of piling up.
            redoControl.Items.Clear();

            // Add undoStates
            foreach (var item in undoStates)
            {
                //Filling menuItems
                MenuItem menuItem = new MenuItem()
                {
                    Margin = new Thickness(-1, 0, 0, 0),
                    Header = item.StateName,
                    Background = ThemeBrushes.OffWhiteBrush,
                    Tag = "UndoMenuItem"
                };

                // Hover handlers give the range highlighting; Click is added as a routed handler
                // that undoes up to this item.
                menuItem.MouseEnter += UndoMenuItem_MouseEnter;
                menuItem.MouseLeave += UndoMenuItem_MouseLeave;
                menuItem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(UndoMenuItem_Click));

                undoControl.Items.Add(menuItem);
            }

            // The separator is not a MenuItem, so the OfType<MenuItem> queries in the hover
            // handlers skip it.
            Separator separatorLeft = new Separator() { Margin = new Thickness(-30, 2, 0, 0) };
            undoControl.Items.Add(separatorLeft);

            // The cancel entry gets hover handlers but no click handler, so clicking it calls
            // neither manager.
            MenuItem cancelUndoMousItem = new MenuItem()
            {
                Margin = new Thickness(-1, 0, 0, 0),
                Header = CancelString,
                Background = ThemeBrushes.OffWhiteBrush,
                Tag = "UndoCancelMenuItem"
            };

            cancelUndoMousItem.MouseEnter += UndoCancelMenuItem_MouseEnter;
            cancelUndoMousItem.MouseLeave += UndoCancelMenuItem_MouseLeave;
            undoControl.Items.Add(cancelUndoMousItem);

            // Add redoStates
            foreach (var itemr in redoStates)
            {
                // Redo items mirror the undo items but use a margin of 1 instead of -1.
                MenuItem menuItemr = new MenuItem()
                {
                    Margin = new Thickness(1, 0, 0, 0),
                    Header = itemr.StateName,
                    Background = ThemeBrushes.OffWhiteBrush,
                    Tag = "UndoMenuItem"
                };

                // Wires redo hover highlighting and an n-step redo click.
                menuItemr.MouseEnter += RedoMenuItem_MouseEnter;
                menuItemr.MouseLeave += RedoMenuItem_MouseLeave;
                menuItemr.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(RedoMenuItem_Click));

                redoControl.Items.Add(menuItemr);
            }

            // Separator between the redo states and the redo cancel entry.
            Separator separatorRight = new Separator() { Margin = new Thickness(-30, 2, 0, 0) };
            redoControl.Items.Add(separatorRight);

            MenuItem cancelRedoMousItem = new MenuItem()
            {
                Margin = new Thickness(1, 0, 0, 0),
                Header = CancelString,
                Background = ThemeBrushes.OffWhiteBrush,
                BorderBrush = ThemeBrushes.LightGrayBrush,
                Tag = "UndoCancelMenuItem"
            };

            cancelRedoMousItem.MouseEnter += RedoCancelMenuItem_MouseEnter;
            cancelRedoMousItem.MouseLeave += RedoCancelMenuItem_MouseLeave;
            redoControl.Items.Add(cancelRedoMousItem);

            // Passes whether each stack has any state, so an empty list ends up disabled.
            ChangeVisualUndoRedoControl(undoStates.Any(), redoStates.Any());

        }

        /// <summary>
        /// Visual for Undo/Redo Control
        /// </summary>
        /// <param name="undoStatesAny">Undo Stack Any</param>
        /// <param name="redoStatesAny">Redo Stack Any</param>
        public void ChangeVisualUndoRedoControl(bool undoStatesAny, bool redoStatesAny)
        {
            // Fades a disabled list to 0.35 opacity and restores full opacity when it has states
            // again.
            if (!undoStatesAny)
            {
                undoControl.IsEnabled = false;
                undoControl.Opacity = 0.35;
            }
            else
            {
                undoControl.IsEnabled = true;
                undoControl.Opacity = 1;
            } // Undo Control

            if (!redoStatesAny)
            {
                redoControl.IsEnabled = false;
                redoControl.Opacity = 0.35;
            }
            else
            {
                redoControl.IsEnabled = true;
                redoControl.Opacity = 1;
            } // Redo Control
        }
    }
}
