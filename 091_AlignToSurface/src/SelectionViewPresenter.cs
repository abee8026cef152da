/*
 * Opens the selection window for the active document. Show reads the stored offset, builds a fresh
 * view model, hands it to the element count accessor and resets it with that offset. It then binds
 * the model as the window's data context, parents the window to Revit's main window, places it at
 * a computed point and shows it without blocking.
 */
using AlignToSurface.Entities.Common;
using AlignToSurface.Entities.ExtensibleStorage;
using AlignToSurface.Entities.View;
using AlignToSurface.Entities.View.MVVM.View;
using static NordeZa.InterfaceTools.WindowTools;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Interop;

internal sealed class SelectionViewPresenter : ISelectionView
{
    private readonly ICurrentState _selectionSettings;
    private readonly IOffetStorage _offset;
    private readonly IElementCountAccessor _elementCountAccessor;

    public SelectionViewPresenter(ICurrentState selectionSettings,
        IOffetStorage offset,
        IElementCountAccessor elementCountAccessor)
    {
        _selectionSettings = selectionSettings;
        _offset = offset;
        _elementCountAccessor = elementCountAccessor;
    }

    public void Show(UIApplication uiapp)
    {
        var offsetValue = _offset.Get(uiapp.ActiveUIDocument.Document);
        var _messages = new OffsetViewModel(uiapp.ActiveUIDocument.Document);
        _elementCountAccessor.SetElementCountModel(_messages);
        _messages.Reset(offsetValue);
        var window = new SelectionWindow(_selectionSettings) { DataContext = _messages };
        ShowWindowOverTransparentOwner(window, uiapp);
        LocateWindow(window, uiapp);
        window.Show();
    }

    private void ShowWindowOverTransparentOwner(Window window, UIApplication uiapp)
    {
        var wpfWindow = new WindowInteropHelper(window);
        // Setting the native owner ties this WPF window to Revit's main window handle.
        wpfWindow.Owner = uiapp.MainWindowHandle;
    }

    private void LocateWindow(Window window, UIApplication uiapp)
    {
        var startPoint = WindowProvider.GetLocationPoint(uiapp);
        // Top and Left set below take effect only with a Manual startup location.
        window.WindowStartupLocation = WindowStartupLocation.Manual;  // allows explicit locate of the window
        window.Top = startPoint.Y;
        window.Left = startPoint.X;
    }
}
