using PointCloudAnalyzer.States;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PointCloudAnalyzer.UI.Controls
{
    /// Interaction logic for UndoRedo.xaml
    public partial class UndoRedo : UserControl
    {
        /// <summary>
        /// Read once when the type loads, so a later change of UI culture does not update this
        /// label.
        /// </summary>
        public static string CancelString = Localizer.Translate(ResourceStrings.Decrypt(1498860098));
        public UndoRedo()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Undoes the button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            StatesManager.Undo();
        }
        /// <summary>
        /// Redoes the button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            StatesManager.Redo();
        }
        /// <summary>
        /// Undoes the menu item mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void UndoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // Menu items follow stack enumeration order, newest first, so highlighting items
            // 0..index marks every state that a click on the hovered item would undo.
            int index = this.undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menuItems.ForEach(x => x.Opacity = 0.5);
            menuItems.ForEach(x => x.Background = x.BorderBrush);
        }
        /// <summary>
        /// Undoes the menu item mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int index = this.undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menuItems.ForEach(x => x.Opacity = 1);
            menuItems.ForEach(x => x.Background = Brushes.White);
        }
        /// <summary>
        /// Redoes the menu item mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int index = this.redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menuItems.ForEach(x => x.Opacity = 0.5);
            menuItems.ForEach(x => x.Background = x.BorderBrush);
        }
        /// <summary>
        /// Redoes the menu item mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int index = this.redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            menuItems.ForEach(x => x.Opacity = 1);
            menuItems.ForEach(x => x.Background = Brushes.White);
        }
        /// <summary>
        /// Undoes the cancel menu item mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // Hovering the cancel entry dims every item, and the Last() item is always the cancel
            // entry that UpdateUndoRedoControl appends.
            int index = this.undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.undoControl.Items.OfType<MenuItem>().ToList();
            menuItems.ForEach(x => x.Opacity = 0.5);
            menuItems.ForEach(x => x.Background = x.BorderBrush);
            MenuItem cancelItem = this.undoControl.Items.OfType<MenuItem>().Last();
            cancelItem.Header = CancelString;
        }
        /// <summary>
        /// Undoes the cancel menu item mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            // The sender index is not used; the whole menu is restored.
            int index = this.undoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.undoControl.Items.OfType<MenuItem>().ToList();
            menuItems.ForEach(x => x.Opacity = 1);
            menuItems.ForEach(x => x.Background = Brushes.White);
        }
        /// <summary>
        /// Redoes the cancel menu item mouse enter.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            int index = this.redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems =  this.redoControl.Items.OfType<MenuItem>().ToList();
            menuItems.ForEach(x => x.Opacity = 0.5);
            menuItems.ForEach(x => x.Background = x.BorderBrush);
            MenuItem cancelItem = this.redoControl.Items.OfType<MenuItem>().Last();
            cancelItem.Header = CancelString; 
        }
        /// <summary>
        /// Redoes the cancel menu item mouse leave.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            int index = this.redoControl.Items.IndexOf(sender as MenuItem);
            List<MenuItem> menuItems = this.redoControl.Items.OfType<MenuItem>().ToList();
            menuItems.ForEach(x => x.Opacity = 1);
            menuItems.ForEach(x => x.Background = Brushes.White);
        }
        /// <summary>
        /// Undoes the menu item click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            // A click on item index n undoes n+1 states, covering the clicked item and all newer
            // ones above it; IndexOf returns -1 for a foreign sender, giving zero steps.
            int steps = this.undoControl.Items.IndexOf(sender as MenuItem) + 1;
            StatesManager.Undo(steps);
        }
        /// <summary>
        /// Redoes the menu item click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            // Redo items are also ordered top first, so index n redoes n+1 states.
            int steps = this.redoControl.Items.IndexOf(sender as MenuItem) + 1;
            StatesManager.Redo(steps);
        }
        /// <summary>
        /// Updates the undo redo control.
        /// </summary>
        /// <param name="undoStates">The undo states.</param>
        /// <param name="redoStates">The redo states.</param>
        public void UpdateUndoRedoControl(Stack<string> undoStates, Stack<string> redoStates)
        {
            // The menus are rebuilt from scratch on every change, so each new MenuItem gets fresh
            // handlers and no handlers stack up on old items.
            this.undoControl.Items.Clear();
            this.redoControl.Items.Clear();
            MenuItem newMenuItem;
            foreach (string undoState in undoStates)
            {
                newMenuItem = new MenuItem()
                {
                    Margin = new Thickness(-1, 0, 0, 0),
                    Header = undoState,
                    Background = BrushPalette.OffWhiteBrush,
                    Tag = ResourceStrings.Decrypt(1498861311)
                };
                newMenuItem.MouseEnter += this.UndoMenuItem_MouseEnter;
                newMenuItem.MouseLeave += this.UndoMenuItem_MouseLeave;
                newMenuItem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(this.UndoMenuItem_Click));
                this.undoControl.Items.Add(newMenuItem);
            }
            // The separator and cancel entry always come after the state items, so state indexes
            // stay equal to the step count minus one.
            this.undoControl.Items.Add(new Separator() { Margin = new Thickness(-30, 2, 0, 0) });
            MenuItem undoCancelMenuItem = new MenuItem()
            {
                Margin = new Thickness(-1, 0, 0, 0),
                Header = CancelString,
                Background = BrushPalette.OffWhiteBrush,
                Tag = ResourceStrings.Decrypt(1498861267)
            };
            undoCancelMenuItem.MouseEnter += this.UndoCancelMenuItem_MouseEnter;
            undoCancelMenuItem.MouseLeave += this.UndoCancelMenuItem_MouseLeave;
            this.undoControl.Items.Add(undoCancelMenuItem);
            foreach (string redoState in redoStates)
            {
                newMenuItem = new MenuItem()
                {
                    Margin = new Thickness(1, 0, 0, 0),
                    Header = redoState,
                    Background = BrushPalette.OffWhiteBrush,
                    Tag = ResourceStrings.Decrypt(1498861311)
                };
                newMenuItem.MouseEnter += this.RedoMenuItem_MouseEnter;
                newMenuItem.MouseLeave += this.RedoMenuItem_MouseLeave;
                newMenuItem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(this.RedoMenuItem_Click));
                this.redoControl.Items.Add(newMenuItem);
            }
            this.redoControl.Items.Add(new Separator() { Margin = new Thickness(-30, 2, 0, 0) });
            MenuItem redoCancelMenuItem = new MenuItem()
            {
                Margin = new Thickness(1, 0, 0, 0),
                Header = CancelString,
                Background = BrushPalette.OffWhiteBrush,
                BorderBrush = BrushPalette.LightGrayBrush,
                Tag = ResourceStrings.Decrypt(1498861267)
            };
            redoCancelMenuItem.MouseEnter += this.RedoCancelMenuItem_MouseEnter;
            redoCancelMenuItem.MouseLeave += this.RedoCancelMenuItem_MouseLeave;
            this.redoControl.Items.Add(redoCancelMenuItem);
            // A side with no states is disabled and faded, even though its menu still holds the
            // separator and cancel entry.
            this.ChangeVisualUndoRedoControl(undoStates.Any(), redoStates.Any());
        }
        /// <summary>
        /// Changes the visual undo redo control.
        /// </summary>
        /// <param name="undoStatesAny">if set to <c>true</c> [undo states any].</param>
        /// <param name="redoStatesAny">if set to <c>true</c> [redo states any].</param>
        public void ChangeVisualUndoRedoControl(bool undoStatesAny, bool redoStatesAny)
        {
            if (!undoStatesAny)
            {
                this.undoControl.IsEnabled = false;
                this.undoControl.Opacity = 0.35;
            }
            else
            {
                this.undoControl.IsEnabled = true;
                this.undoControl.Opacity = 1;
            }
            if (!redoStatesAny)
            {
                this.redoControl.IsEnabled = false;
                this.redoControl.Opacity = 0.35;
            }
            else
            {
                this.redoControl.IsEnabled = true;
                this.redoControl.Opacity = 1;
            }
        }
    }
}
