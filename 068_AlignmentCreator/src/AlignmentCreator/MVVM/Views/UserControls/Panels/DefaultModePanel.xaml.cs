/*
 * Starts a new alignment: the tool window is disabled while a modal name dialog is shown. On OK,
 * the name is stored, DrawingMode becomes active and an external event is raised.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using AlignmentCreator.Common.UIController;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;
/// <summary>
/// Interaction logic for DefaultModePanel.xaml
/// </summary>
public partial class DefaultModePanel : UserControl
{
    private Document _document;
    public DefaultModePanel(Document doc)
    {
        _document = doc;
        InitializeComponent();
    }

    private void CreateAlignmentButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The finally block re-enables the window on cancel, on success and after any
            // exception, which is swallowed.
            UIControlHandler.Window?.Disable();
            var winName = new CreateNewAlignmentWindow(_document);
            winName.ShowDialog();
            if (!winName.IsOk)
                return;

            AlignmentSetup.PendingMessage = winName.AlignmentName;

            UIControlHandler.ActiveMode = UIAlignmentModes.DrawingMode;
            AlignmentSetup.SetExternalEventRequest(UIControlHandler.Instance.Raise());

            WindowTools.CancelSelection(notifyUIManager: true);

        }
        catch { }
        finally { UIControlHandler.Window?.Enable(); }
    }
}
