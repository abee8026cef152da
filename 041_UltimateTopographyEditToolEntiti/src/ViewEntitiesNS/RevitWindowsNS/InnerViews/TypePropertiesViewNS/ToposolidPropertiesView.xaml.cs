/*
 * Edits a ToposolidProperties model in a WPF window hosted in Revit. Show(model) stores the model,
 * and the Loaded handler binds it as the DataContext; Apply and Cancel set IsSucceed and then
 * close. Closing and the Edit Type button are passed on to subscribers through the ViewClosing and
 * EditTypePushed events. A change in either phase combo box is checked with IsValidPhaseOrder, and
 * a Revit TaskDialog is shown when the check fails. Once the native handle exists, the minimize
 * and maximize buttons are removed from the window style.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.CurvedEdgeConditionWPF;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;

/// <summary>
/// Логика взаимодействия для ToposolidPropertiesView.xaml
/// </summary>
// ReSharper disable once UnusedMember.Global
internal partial class ToposolidPropertiesView : Window, IToposolidPropertiesView
{
    /// <summary>
    /// Set only in Show(ToposolidProperties), and the handlers read it without null checks, so
    /// opening the window through the inherited parameterless Show leaves it null.
    /// </summary>
    private ToposolidProperties viewDataModel = null!;

    // Declare the Windows API functions
    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    // Constants
    private const int GWL_STYLE = -16;
    /// <summary>
    /// Style bits cleared from the GWL_STYLE value in HideMinimizeAndMaximizeButtons to drop the
    /// title-bar minimize and maximize buttons.
    /// </summary>
    private const int WS_MAXIMIZEBOX = 0x00010000;
    private const int WS_MINIMIZEBOX = 0x00020000;

    // Create a window handle to access the window
    private IntPtr _windowHandle = IntPtr.Zero;

    public ToposolidPropertiesView()
    {
        Icon = IoCContainer.ResolveMain<IMultiLangManager>().GetIconImageSource();
        InitializeComponent();
    }

    public event Action? EditTypePushed;
    public event Action? ViewClosing;
    public ToposolidProperties Get() => viewDataModel;

    public void Show(ToposolidProperties toposolidProperties)
    {
        // Stored before Show so that the Loaded event, which Show raises, finds the model to bind.
        viewDataModel = toposolidProperties;
        Show();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        DataContext = viewDataModel;
    }

    /// <summary>
    /// Closing also fires when Apply or Cancel call Close, so subscribers see IsSucceed already set
    /// by those handlers.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) => ViewClosing?.Invoke();

    private void btnEditType_Click(object sender, RoutedEventArgs e) => EditTypePushed?.Invoke();

    private void btnApplyChanges_Click(object sender, RoutedEventArgs e)
    {
        viewDataModel.IsSucceed = true;
        Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        viewDataModel.IsSucceed = false;
        Close();
    }

    private void cmbPhaseCreated_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The flag passed tells IsValidPhaseOrder which combo changed. An invalid selection stays
        // as it is; only a message is shown.
        if (viewDataModel.IsValidPhaseOrder(true) == false)
        {
            var errorMessage = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.ExMsgData_PhaseCreatedToolateToDemolished);

            new TaskDialog("Error")
            {
                MainContent = errorMessage,
                Id = "ee64acc7-40c1-4673-aebb-8ab9ab6d8efa",
            }.Show();

            // Queued on the dispatcher so the refocus runs after the TaskDialog closes and this
            // selection event finishes.
            Dispatcher.BeginInvoke(() => { Focus(); });
        }
    }

    private void cmbPhaseDemolished_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (viewDataModel.IsValidPhaseOrder(false) == false)
        {
            var errorMessage = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.ExMsgData_PhaseCreatedToolateToDemolished);

            new TaskDialog("Error")
            {
                MainInstruction = errorMessage,
                Id = "50cc2990-3eb2-4c83-920c-5ed80830ceb4",
            }.Show();

            Dispatcher.BeginInvoke(() => { Focus(); });
        }
    }

    private void btnCurvedEdgeCondition_Click(object sender, RoutedEventArgs e)
    {
        var cecForm = new CurvedEdgeConditionForm(viewDataModel.CurveEdgeCondition);
        var dr = cecForm.ShowDialog();
        // ShowDialog returns a nullable bool, so only an explicit true applies the change; Tag is
        // cast to int, which throws if it holds another type.
        if (dr.HasValue && dr.Value)
        {
            var index = (int) cecForm.Tag;
            viewDataModel.CurveEdgeCondition = index;
        }
    }

    private void cmbComments_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void Window_SourceInitialized(object sender, EventArgs e)
    {
        // The handle exists only from SourceInitialized onward, so the style change can't happen
        // in the constructor.
        _windowHandle = new WindowInteropHelper(this).Handle;

        HideMinimizeAndMaximizeButtons();
    }

    protected void HideMinimizeAndMaximizeButtons()
    {
        if (_windowHandle != IntPtr.Zero)
        {
            // Reads the current style and clears only 0x00020000 and 0x00010000 with AND NOT, so
            // every other style bit is kept.
            SetWindowLong(_windowHandle, GWL_STYLE, GetWindowLong(_windowHandle, GWL_STYLE) & ~WS_MINIMIZEBOX & ~WS_MAXIMIZEBOX);
        }
    }
}
