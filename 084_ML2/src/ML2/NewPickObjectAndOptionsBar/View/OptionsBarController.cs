/*
 * Adds one extra row to the Revit docking window's WPF grid and hosts options-bar content there in
 * a single ContentPresenter. The static constructor finds that grid by walking up from the ribbon
 * to a parent named "WPFDockingWindow". On Revit major versions below 2027 it also finds the first
 * DialogBarControl inside that grid, and both lookups must succeed. ShowOptionsBar creates the
 * presenter on its first call and reuses it on every later call, while HideOptionsBar only
 * collapses it. On those older versions the DialogBarControl is shrunk to height 0 while content
 * shows and set back to 26 on hide.
 */
using ML2.NewPickObjectAndOptionsBar.Common;
using ML2.NewPickObjectAndOptionsBar.Handlers;
using System;
using System.Windows;
using System.Windows.Controls;
using UIFramework;

namespace ML2.NewPickObjectAndOptionsBar.View
{
    public static class OptionsBarController
    {
        private static readonly Grid parentGrid;
        /// <summary>
        /// Stays null until the first ShowOptionsBar call; after that it is the one presenter every
        /// show and hide works on.
        /// </summary>
        private static ContentPresenter currentPresenter;
        private static readonly FrameworkElement modelLineStyleBar;

        /// <summary>
        /// Runs once, on first use of the class; if it throws, every later access to the class
        /// fails with a TypeInitializationException.
        /// </summary>
        static OptionsBarController()
        {
            parentGrid = VisualUtils.FindVisualParent<Grid>(Autodesk.Windows.ComponentManager.Ribbon, "WPFDockingWindow");
            if (parentGrid == null)
                throw new InvalidOperationException("헥썩얌쌓뙈귑煉관唐冷돕, 헌잿딜폅迦……");

            if (ApplicationSettings.GetRevitMajorVersionNumber() < 2027)
            {
                modelLineStyleBar = VisualUtils.FindVisualChild<DialogBarControl>(parentGrid, string.Empty);
                if (modelLineStyleBar == null)
                    throw new InvalidOperationException("헥썩얌쌓뙈셕炬콱떴膠竟, 헌잿딜폅迦……");
            }           
        }

        public static void ShowOptionsBar(FrameworkElement content)
        {
            // Reuse path: swap in the new content and make the existing presenter visible again,
            // so no second row is ever added.
            if (currentPresenter != null)
            {                
                currentPresenter.Content = content;
                currentPresenter.Visibility = Visibility.Visible;
                if (ApplicationSettings.GetRevitMajorVersionNumber() < 2027)
                    modelLineStyleBar.Height = 0;               
                return; 
            }

            currentPresenter = CreatePresenter();
            currentPresenter.Content = content;
            if (ApplicationSettings.GetRevitMajorVersionNumber() < 2027)
                modelLineStyleBar.Height = 0;          
        }

        public static void HideOptionsBar()
        {
            // Calling this before any show, or twice in a row, does nothing.
            if (currentPresenter == null || currentPresenter.Visibility == Visibility.Collapsed)
                return;

            currentPresenter.Content = null;
            currentPresenter.Visibility = Visibility.Collapsed;
            if (ApplicationSettings.GetRevitMajorVersionNumber() < 2027)
                modelLineStyleBar.Height = 26;
            // The presenter and its row stay in the grid; the next show reuses them.
        }

        private static ContentPresenter CreatePresenter()
        {
            // On newer versions the presenter goes into a new row at index 2; on older ones it
            // goes directly below the DialogBarControl's row.
            int insertRow = 1;
            if (ApplicationSettings.GetRevitMajorVersionNumber() < 2027)            
                insertRow = Grid.GetRow(modelLineStyleBar);            
            int presenterRow = insertRow + 1;            
            parentGrid.RowDefinitions.Insert(insertRow + 1, new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Pushes down children that sat at or below the new row; e.g. with the
            // DialogBarControl in row 2, the new row is 3 and a child in row 3 moves to 4.
            foreach (UIElement child in parentGrid.Children)
            {
                int childRow = Grid.GetRow(child);
                if (childRow > insertRow)
                {
                    Grid.SetRow(child, childRow + 1);
                }
            }

            var presenter = new ContentPresenter();
            Grid.SetRow(presenter, presenterRow);
            parentGrid.Children.Add(presenter);
            return presenter;
        }
    }
}
