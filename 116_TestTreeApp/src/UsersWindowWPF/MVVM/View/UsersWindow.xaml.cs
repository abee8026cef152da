/*
 * Hosts a WPF tool window over a Revit document, letting the user switch between tree placement,
 * tag placement, connection editing and lookup modes. Button handlers mostly don't call the Revit
 * API themselves; they cancel the current selection and write the wanted mode into the static
 * ApplicationSettings, shared with the rest of the add-in. The only request raised through the
 * external event here is Wait, once the window has loaded. Closing ends the session by setting
 * GlobalType to Exit together with a Commit or Rollback choice for the transaction.
 */
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings.Common;
using AssemblyContentParameterSettings.MainBL;
using TestTreeApp.Handlers;
using TestTreeApp.PressKeyNS;

namespace TestTreeApp.UsersWindowWPF.MVVM.View;

/// <summary>
/// Логика взаимодействия для UsersWindow.xaml
/// </summary>
public partial class UsersWindow : ICloseable
{
    #region Properties

    /// <summary>
    /// Null until Window_Loaded runs; the close and button handlers dereference it, so they rely on
    /// Loaded having fired first.
    /// </summary>
    private ViewModel _vm = null;
    private Document _doc = null;
    private UIApplication _uiApp = null;
    private RequestHandler _handler;
    private ExternalEvent _exEvent;

    #endregion

    public UsersWindow(UIApplication uiapp, Document doc, ExternalEvent exEvent, RequestHandler handler)
    {
        InitializeComponent();
        _uiApp = uiapp;
        _doc = doc;
        _exEvent = exEvent;
        _handler = handler;
    }

    public void MakeRequest(RequestId request)
    {
        // The request must be stored before Raise, so that when Revit later runs the handler in
        // API context it reads this request rather than an older one.
        _handler.Request.Make(request);
        _exEvent.Raise();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The same view model becomes the binding source and is published globally; FlipBtnClick
        // reads it back through ApplicationSettings.ViewDataModel.
        _vm = new ViewModel(_doc);
        DataContext = _vm;
        ApplicationSettings.ViewDataModel = _vm;
        MakeRequest(RequestId.Wait);
    }

    private void Window_Closed(object sender, System.EventArgs e)
    {
        // GlobalType is not Exit when the window is closed by its frame rather than OK or Apply,
        // so this branch ends the session the same way OK does, rolling back. After OK or Apply it
        // is already Exit and the else branch releases the external event instead.
        if (ApplicationSettings.GlobalType != GlobalType.Exit)
        {
            _vm.SetCurrentCmbValues();
            WindowHandler.CancelSelection();
            // With the double-Esc setting, a second cancel is issued; the same pattern recurs in
            // the handlers below.
            if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
            {
                WindowHandler.CancelSelection();
            }

            ApplicationSettings.GlobalType = GlobalType.Exit;
            ApplicationSettings.TransactionOperationType = TransactionOperationType.Rollback;                    
        }
        else
        {
            _exEvent.Dispose();
            _exEvent = null;
            _handler = null;
        }
    }

    private void Window_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            // DragMove is only valid while the left button is down, hence the button check.
            DragMove();
        }
    }

    private void Window_MouseLeave(object sender, MouseEventArgs e)
    {
        // Hands keyboard focus back to Revit as soon as the pointer leaves, so key presses reach
        // the Revit view.
        PressKey.SetFocusToRevit();
    }

    /// <summary>
    /// OK and Apply differ only in the transaction choice: OK rolls back, Apply commits.
    /// </summary>
    private void OkBtnClick(object sender, RoutedEventArgs e)
    {
        _vm.SetCurrentCmbValues();
        WindowHandler.CancelSelection();

        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                
        }

        ApplicationSettings.GlobalType = GlobalType.Exit;
        ApplicationSettings.TransactionOperationType = TransactionOperationType.Rollback;
    }

    private void ApplyBtnClick(object sender, RoutedEventArgs e)
    {
        _vm.SetCurrentCmbValues();
        WindowHandler.CancelSelection();                    

        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();
        }

        ApplicationSettings.GlobalType = GlobalType.Exit;
        ApplicationSettings.TransactionOperationType = TransactionOperationType.Commit;
    }

    private void PlaceTag(object sender, RoutedEventArgs e)
    {
        var tagId = ElementId.InvalidElementId;
        // Needs an assembly tag type; if none is found, default settings are created silently and
        // the check is repeated once. If the second check also fails, the state is left unchanged
        // and no tag mode starts.
        if (ParameterUtils.CheckIfAssemblyTagExist(_doc, out tagId))
        {
            ApplicationSettings.TagId = tagId;

            if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
            {
                WindowHandler.CancelSelection();
            }

            WindowHandler.CancelSelection();
            ApplicationSettings.CurrentState = RequestId.PlaceTag;
        }
        else
        {
            ApplicationSettings.ResetTagSettings();
            Main.SilentCreatingDefaultSettings(_doc);

            if (ParameterUtils.CheckIfAssemblyTagExist(_doc, out tagId))
            {
                ApplicationSettings.TagId = tagId;

                if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
                {
                    WindowHandler.CancelSelection();
                }

                WindowHandler.CancelSelection();
                ApplicationSettings.CurrentState = RequestId.PlaceTag;
            }
        }
    }

    private void PlaceLinkBtnClick(object sender, RoutedEventArgs e)
    {
        WindowHandler.CancelSelection();

        // Acts as a toggle: while a tree is being placed or added, the click switches to
        // ResetPlaceTree; otherwise it starts PlaceTree. The extra double-Esc cancel is issued
        // only when resetting.
        if (ApplicationSettings.CurrentState == RequestId.PlaceTree ||
            ApplicationSettings.CurrentState == RequestId.AddTree)
        {
            if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
            {
                WindowHandler.CancelSelection();                        
            }

            ApplicationSettings.CurrentState = RequestId.ResetPlaceTree;
        }
        else
        {
            ApplicationSettings.CurrentState = RequestId.PlaceTree;
        }
    }

    private void FindExistingMarkBtnClick(object sender, RoutedEventArgs e)
    {
        // Shows the lookup panel and sets mode None until ShowSelected or ShowAll picks one.
        _vm.IsFindExistingPanelIsEnabled = Visibility.Visible;
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();
        ApplicationSettings.CurrentState = RequestId.FindExisting;
        ApplicationSettings.FindExistingMode = FindExistingMode.None;
    }

    private void ShowSelectedBtnClick(object sender, RoutedEventArgs e)
    {
        // Both Show buttons return to the default panel and the Wait state, differing only in the
        // lookup mode they record.
        _vm.IsDefaultPanelIsEnabled = Visibility.Visible;
        WindowHandler.CancelSelection();
        ApplicationSettings.CurrentState = RequestId.Wait;
        ApplicationSettings.FindExistingMode = FindExistingMode.ShowSelected;
    }

    private void ShowAllButtonBtnClick(object sender, RoutedEventArgs e)
    {
        _vm.IsDefaultPanelIsEnabled = Visibility.Visible;
        WindowHandler.CancelSelection();
        ApplicationSettings.CurrentState = RequestId.Wait;
        ApplicationSettings.FindExistingMode = FindExistingMode.ShowAll;
    }

    private void PickTreeBtnClick(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();

        // Toggle between starting and resetting tree picking.
        if (ApplicationSettings.CurrentState == RequestId.PickTree)
        {
            ApplicationSettings.CurrentState = RequestId.ResetPickTree;
        }
        else
        {
            ApplicationSettings.CurrentState = RequestId.PickTree;
        }
    }

    private void EditConnectionBtnClick(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();

        ApplicationSettings.CurrentState = RequestId.EditConnection;
    }

    private void DeleteConnectionBtnClick(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();

        ApplicationSettings.CurrentState = RequestId.DeleteConnection;
    }        

    private void DeleteAllConnectionBtnClick(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();

        ApplicationSettings.CurrentState = RequestId.DeleteConnections;
    }

    private void AddTreeBtnClick(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();                    
        }
        WindowHandler.CancelSelection();

        ApplicationSettings.CurrentState = RequestId.AddTree;
    }

    private void LineScatter(object sender, RoutedEventArgs e)
    {
        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();
        }
        WindowHandler.CancelSelection();

        ApplicationSettings.CurrentState = RequestId.LineScatterGroup;
    }

    private void FlipBtnClick(object sender, RoutedEventArgs e)
    {
        // FlipArcType ends in "_n"; the number cycles 1, 2, 3, 4, 1. For example "FlipArcs_4"
        // becomes "FlipArcs_1" and "FlipArcs_2" becomes "FlipArcs_3". int.Parse throws if the text
        // after the last underscore is not a number, and only exactly 4 wraps back.
        var fromDataModel = int.Parse(ApplicationSettings.ViewDataModel.FlipArcType.Split('_').Last());
        if (fromDataModel == 4)
        {
            fromDataModel = 1;
        }
        else
        {
            fromDataModel++;
        }
        ApplicationSettings.ViewDataModel.FlipArcType = $"FlipArcs_{fromDataModel}";

        if (ApplicationSettings.EscCount == EscCount.DoubleEsc)
        {
            WindowHandler.CancelSelection();
        }
        WindowHandler.CancelSelection();

        // Flipping changes no request state; it only flags that the spline has to be rebuilt with
        // the new arc type.
        ApplicationSettings.NeedToRecreateSpline = NeedToRecreateSpline.RecreateSpline;
    }

    private void GridMainSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // SelectionChanged bubbles up from nested selectors such as combo boxes, so only events
        // raised by a TabControl are considered. Marking them handled when the Connections or
        // Settings tab is selected stops them from reaching ancestor elements.
        if (e.Source is System.Windows.Controls.TabControl)
        {
            if (ConnectionsTab.IsSelected)
            {
                e.Handled = true;
            }

            if (SettingsTab.IsSelected)
            {
                e.Handled = true;
            }
        }
    }
}
