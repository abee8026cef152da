/*
 * Wraps a WPF properties window so it opens owned by the host Revit window, at that window's
 * location, and relays its events to callers. Each Show builds a new view, so Get and the event
 * handlers always refer to the most recently shown window, and Get needs Show to have run first
 * because _view starts null. When Edit Type is pushed, the wrapper sets a flag, closes the window
 * and raises EditTypePushed. The flag keeps a closing that follows Edit Type from being relayed as
 * ViewClosing.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS.ViewEntities;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS
{
    internal class ToposolidPropertiesViewWrap : IToposolidPropertiesView
    {
        private readonly IRevitWindow _revitWindow;

        private ToposolidPropertiesView _view;
        /// <summary>
        /// True only after Edit Type was pushed on the current window.
        /// </summary>
        private bool _isEditType;

        public ToposolidPropertiesViewWrap(IRevitWindow revitWindow)
        {
            _revitWindow = revitWindow;
        }

        public void Show(ToposolidProperties toposolidProperties)
        {
            _view = new ToposolidPropertiesView();
            // The owner handle is attached before the view is shown.
            SetFatherWindow();
            _view.Show(toposolidProperties);
            // The position is applied after the view's own Show call, overriding any startup
            // placement.
            SetStartupLocation();
            // Reset for each new window, so an earlier Edit Type does not silence this window's
            // closing.
            _isEditType = false;
            _view.EditTypePushed += OnEditTypePushed;
            _view.ViewClosing += () =>
            {
                if (_isEditType)
                    return;

                ViewClosing?.Invoke();
            };
        }

        private void SetStartupLocation()
        {
            _view.WindowStartupLocation = WindowStartupLocation.Manual;
            System.Drawing.Point revitWindowData = _revitWindow.GetLocationPoint();
            _view.Left = revitWindowData.X;
            _view.Top = revitWindowData.Y;
        }

        private void SetFatherWindow()
        {
            // The helper lets a native window handle from Revit be set as the owner of a WPF
            // window.
            var windowInteropHelper = new WindowInteropHelper(_view);
            
            windowInteropHelper.Owner = _revitWindow.GetHandle();
        }

        public ToposolidProperties Get()
        {
            return _view.Get();
        }

        public event Action EditTypePushed;
        public event Action ViewClosing;

        private void OnEditTypePushed()
        {
            // Set before Close so the ViewClosing handler sees it and returns early.
            _isEditType = true;

            _view.Close();
            
            EditTypePushed?.Invoke();
        }
    }
}
