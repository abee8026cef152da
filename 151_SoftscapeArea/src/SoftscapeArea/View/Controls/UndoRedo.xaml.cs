/*
 * Fills the undoControl and redoControl menus with one entry per item of the SoftscapeViewModel's
 * UndoItems and RedoItems collections, and rebuilds a menu whenever its collection changes. When
 * the DataContext changes, the collection handlers move from the old view model to the new one and
 * both menus are built at once. Hovering an entry highlights it and every entry above it. Clicking
 * an entry passes its one-based position to UndoStepsCommand or RedoStepsCommand as a step count,
 * so the top entry means one step. A trailing cancel entry, placed after a separator, highlights
 * the whole list but runs no command.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using PlantingFamilyManager;
using PlantingFamilyManager.Additional;
using SoftscapeArea.View.ViewModels;
using SoftscapeArea.View.Commands;

namespace SoftscapeArea.View.Controls
{
    /// <summary>
    ///     UndoRedo.xaml
    /// </summary>
    public partial class UndoRedo
    {
        /// <summary>
        /// Localized text for the cancel entry, fetched once in the constructor and reused by both
        /// menus for every rebuild.
        /// </summary>
        private string _cancel;

        /// <summary>
        /// Bindable flag that defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsUndoEnabledProperty =
            DependencyProperty.Register("IsUndoEnabled", typeof(bool), typeof(UndoRedo),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsRedoEnabledProperty =
            DependencyProperty.Register("IsRedoEnabled", typeof(bool), typeof(UndoRedo),
                new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoRedo" /> class.
        /// </summary>
        public UndoRedo()
        {
            _cancel = Localizer.Translate(languages.Message_undoRedo_cancel);
            InitializeComponent();
            // Menus are built only from a SoftscapeViewModel data context, so any other data
            // context leaves the current entries in place.
            DataContextChanged += HndDataContextChanged;
        }

        public bool IsUndoEnabled
        {
            get
            {
                return (bool)GetValue(IsUndoEnabledProperty);
            }
            set
            {
                SetValue(IsUndoEnabledProperty, value);
            }
        }

        public bool IsRedoEnabled
        {
            get
            {
                return (bool)GetValue(IsRedoEnabledProperty);
            }
            set
            {
                SetValue(IsRedoEnabledProperty, value);
            }
        }

        private void HndDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldViewModel = e.OldValue as SoftscapeViewModel;
            if (oldViewModel != null)
            {

                // Detach from the old collections first so that their later changes no longer
                // rebuild this control's menus.
                oldViewModel.UndoItems.CollectionChanged -= HndUndoCollectionChanged;

                oldViewModel.RedoItems.CollectionChanged -= HndRedoCollectionChanged;
            }

            var newViewModel = e.NewValue as SoftscapeViewModel;
            if (newViewModel != null)
            {
                newViewModel.UndoItems.CollectionChanged += HndUndoCollectionChanged;
                newViewModel.RedoItems.CollectionChanged += HndRedoCollectionChanged;
                // Collection events report only later changes, so the current contents are
                // rendered here right away.
                UpdateUndoItems(newViewModel);
                UpdateRedoItems(newViewModel);
            }
        }

        private void HndUndoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the collection itself, so the view model to rebuild from is taken from
            // DataContext.
            var viewModel = DataContext as SoftscapeViewModel;
            if (viewModel != null)
            {
                UpdateUndoItems(viewModel);
            }
        }

        private void HndRedoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var viewModel = DataContext as SoftscapeViewModel;
            if (viewModel != null)
            {
                UpdateRedoItems(viewModel);
            }
        }

        private void UpdateUndoItems(SoftscapeViewModel viewModel)
        {
            // The menu is rebuilt from scratch on every change, which drops the old MenuItems
            // along with their handlers.
            undoControl.Items.Clear();

            var menuItemStyle = (Style)FindResource("MainMenuItemStyle");

            foreach (var item in viewModel.UndoItems)
            {
                // Entries are added in collection order, so an entry's index in Items equals its
                // position in UndoItems, and the click and hover handlers depend on this.
                var menuItem = new MenuItem { Header = item, Style = menuItemStyle };
                menuItem.Click += UndoMenuItem_Click;
                menuItem.MouseEnter += UndoMenuItem_MouseEnter;
                menuItem.MouseLeave += UndoMenuItem_MouseLeave;
                undoControl.Items.Add(menuItem);
            }

            // The separator and cancel entry are added only for a non-empty list, so an empty
            // collection leaves the menu with no items.
            if (viewModel.UndoItems.Any())
            {
                undoControl.Items.Add(new Separator());

                // The cancel entry gets hover handlers but no Click handler, so choosing it starts
                // no undo.
                var cancelMenuItem = new MenuItem { Header = _cancel, Style = menuItemStyle };
                cancelMenuItem.MouseEnter += UndoCancelMenuItem_MouseEnter;
                cancelMenuItem.MouseLeave += UndoCancelMenuItem_MouseLeave;
                undoControl.Items.Add(cancelMenuItem);
            }
        }

        private void UpdateRedoItems(SoftscapeViewModel viewModel)
        {
            redoControl.Items.Clear();

            var menuItemStyle = (Style)FindResource("MainMenuItemStyle");

            foreach (var item in viewModel.RedoItems)
            {
                var menuItem = new MenuItem { Header = item, Style = menuItemStyle };
                menuItem.Click += RedoMenuItem_Click;
                menuItem.MouseEnter += RedoMenuItem_MouseEnter;
                menuItem.MouseLeave += RedoMenuItem_MouseLeave;
                redoControl.Items.Add(menuItem);
            }

            if (viewModel.RedoItems.Any())
            {
                redoControl.Items.Add(new Separator());

                var cancelMenuItem = new MenuItem { Header = _cancel, Style = menuItemStyle };
                cancelMenuItem.MouseEnter += RedoCancelMenuItem_MouseEnter;
                cancelMenuItem.MouseLeave += RedoCancelMenuItem_MouseLeave;
                redoControl.Items.Add(cancelMenuItem);
            }
        }

        public void UndoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            // Highlights the hovered entry and all entries above it, which are the steps a click
            // would undo. For example, hovering the third entry gives index 2, and Take(3) colours
            // the first three. The separator sits after all step entries, so indices in Items and
            // MenuItem positions agree. An IndexOf of -1 gives Take(0), which colours nothing.
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            var previousItems =
                undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuHoverBackgroundBrush") as Brush);
        }

        /// <summary>
        /// Restores the normal background over the same range that the MouseEnter handler
        /// highlighted.
        /// </summary>
        public void UndoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            var previousItems =
                undoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuBackgroundBrush") as Brush);
        }

        /// <summary>
        /// Uses the same range logic as the undo menu, applied to redoControl.
        /// </summary>
        public void RedoMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            var previousItems = redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuHoverBackgroundBrush") as Brush);
        }

        public void RedoMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            var previousItems = redoControl.Items.OfType<MenuItem>().Take(index + 1).ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuBackgroundBrush") as Brush);
        }

        public void UndoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            // OfType skips the separator, so every step entry and the cancel entry itself are
            // highlighted.
            var previousItems = undoControl.Items.OfType<MenuItem>().ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuHoverBackgroundBrush") as Brush);
            // The cancel entry is always the last MenuItem, so Last() reaches it and sets its
            // header to the localized cancel text again.
            undoControl.Items.OfType<MenuItem>().Last().Header = _cancel;
        }

        public void UndoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var index = undoControl.Items.IndexOf(sender as MenuItem);
            // Clears the highlight from all entries, undoing what UndoCancelMenuItem_MouseEnter
            // set.
            var previousItems = undoControl.Items.OfType<MenuItem>().ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuBackgroundBrush") as Brush);
        }

        /// <summary>
        /// Works like UndoCancelMenuItem_MouseEnter, applied to the redo menu.
        /// </summary>
        public void RedoCancelMenuItem_MouseEnter(object sender, MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            var previousItems = redoControl.Items.OfType<MenuItem>().ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuHoverBackgroundBrush") as Brush);
            redoControl.Items.OfType<MenuItem>().Last().Header = _cancel;
        }

        public void RedoCancelMenuItem_MouseLeave(object sender, MouseEventArgs args)
        {
            var index = redoControl.Items.IndexOf(sender as MenuItem);
            var previousItems = redoControl.Items.OfType<MenuItem>().ToList();
            previousItems.ForEach(item => item.Background
                = FindResource("MenuBackgroundBrush") as Brush);
        }

        /// <summary>
        /// Turns the clicked entry into a step count equal to its Items index plus one, so the
        /// first entry undoes one step and the fourth undoes four. CanExecute is checked first so
        /// that the command never runs with a count it rejects.
        /// </summary>
        public void UndoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            var viewModel = DataContext as SoftscapeViewModel;
            if (viewModel != null)
            {
                var menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    var stepCount = undoControl.Items.IndexOf(menuItem) + 1;

                    if (viewModel.UndoStepsCommand.CanExecute(stepCount))
                    {
                        viewModel.UndoStepsCommand.Execute(stepCount);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as UndoMenuItem_Click: the clicked entry's index plus one is
        /// passed to RedoStepsCommand.
        /// </summary>
        public void RedoMenuItem_Click(object sender, RoutedEventArgs args)
        {
            var viewModel = DataContext as SoftscapeViewModel;
            if (viewModel != null)
            {
                var menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    var stepCount = redoControl.Items.IndexOf(menuItem) + 1;

                    if (viewModel.RedoStepsCommand.CanExecute(stepCount))
                    {
                        viewModel.RedoStepsCommand.Execute(stepCount);
                    }
                }
            }
        }
    }
}
