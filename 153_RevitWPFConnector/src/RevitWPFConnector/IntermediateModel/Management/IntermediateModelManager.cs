using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;
using RevitWPFConnector.Common.DirectContext;
using RevitWPFConnector.IntermediateModel.UI.ViewModels;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Common;

namespace RevitWPFConnector.IntermediateModel.Management
{
    /// <summary>
    /// Runs the preview over the host's active view: the preview window (through its view model) shows the shapes
    /// added to it, and a DirectContext3D server, called by the host on each redraw of its views, has the window's
    /// camera fitted to the view (ViewportFitter) and runs the background action. Start shows the window, registers
    /// the server and runs the given process (the caller's picks), which returns when the user is done.
    /// </summary>
    public class IntermediateModelManager : IDisposable
    {
        private readonly UIDocument _uiDocument;

        private readonly bool _isTransparent;

        private readonly IntermediateWindowViewModel _viewModel;

        private readonly List<RevitWPFConnectorShape> _shapes = new List<RevitWPFConnectorShape>();

        private readonly Direct3DServer _server = new Direct3DServer();

        private ViewportFitter _fitter;

        private Action _backgroundAction;

        private bool _isDisposed;

        /// <summary>
        /// isTransparent: the preview window lets the mouse through to the host's view (its picks go on under it).
        /// </summary>
        public IntermediateModelManager(UIDocument uiDocument, bool isTransparent)
        {
            _uiDocument = uiDocument;
            _isTransparent = isTransparent;
            _viewModel = new IntermediateWindowViewModel(uiDocument.Application);
            _server.SetRenderCallback(OnHostRender);
        }

        /// <summary>
        /// The host's open views (the active one among them).
        /// </summary>
        public IList<UIView> UIViews => _uiDocument.GetOpenUIViews();

        public void AddElement(RevitWPFConnectorShape shape)
        {
            if (shape == null || _shapes.Contains(shape)) return;
            _shapes.Add(shape);
            var viewport = _viewModel.Window.Viewport;
            shape.Viewport = viewport;
            var group = shape.GetShapeElements();
            if (group != null) viewport.Items.Add(group);
            viewport.MouseDown3D += shape.ViewportMouseDown3D;
            viewport.MouseMove3D += shape.ViewportMouseMove3D;
            viewport.MouseUp3D += shape.ViewportMouseUp3D;
            viewport.CameraChanged += shape.ViewportCameraChanged;
            viewport.MouseLeave += shape.MouseLeave;
        }

        public void AddUIElement(UIElement element)
        {
            _viewModel.Window.RootGrid.Children.Add(element);
        }

        /// <summary>
        /// Hides the preview's 3D viewport (the window's other elements, such as check boxes, stay).
        /// </summary>
        public void DisableViewportModel()
        {
            _viewModel.IsEnabledViewport = false;
            _viewModel.Window.Viewport.Visibility = Visibility.Collapsed;
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            Stop(true);
            ResetShapes();
            _viewModel.Dispose();
            _isDisposed = true;
        }

        public IntermediateWindowViewport3DX GetWindow()
        {
            return _viewModel.Window;
        }

        public void RemoveElement(RevitWPFConnectorShape shape)
        {
            if (shape == null || !_shapes.Remove(shape)) return;
            var viewport = _viewModel.Window.Viewport;
            if (shape.GroupModel != null) viewport.Items.Remove(shape.GroupModel);
            viewport.MouseDown3D -= shape.ViewportMouseDown3D;
            viewport.MouseMove3D -= shape.ViewportMouseMove3D;
            viewport.MouseUp3D -= shape.ViewportMouseUp3D;
            viewport.CameraChanged -= shape.ViewportCameraChanged;
            viewport.MouseLeave -= shape.MouseLeave;
        }

        public void RemoveUIElement(UIElement element)
        {
            _viewModel.Window.RootGrid.Children.Remove(element);
        }

        public void ResetShapes()
        {
            foreach (var shape in _shapes.ToList()) RemoveElement(shape);
        }

        public void SetBackgroundAction(Action action)
        {
            _backgroundAction = action;
            _fitter?.QueueAction(action);
        }

        public void SetTransparent(bool isTransparent)
        {
            _viewModel.SetTransparent(isTransparent);
        }

        /// <summary>
        /// Shows the preview and runs the process; the preview keeps following the host's view until Stop.
        /// </summary>
        public void Start(Action process)
        {
            StartWithoutDelegate();
            process?.Invoke();
        }

        public void StartWithoutDelegate()
        {
            if (_isDisposed) return;
            _viewModel.Show(_isTransparent);
            _fitter?.Dispose();
            _fitter = new ViewportFitter(_uiDocument, _viewModel);
            _fitter.QueueAction(_backgroundAction);
            DirectContext3dRegistration.RegisterServer(_server);
            _uiDocument.RefreshActiveView();
        }

        /// <summary>
        /// Stops following the host's view; closeWindow also closes the preview window.
        /// </summary>
        public void Stop(bool closeWindow)
        {
            DirectContext3dRegistration.UnregisterServer(_server);
            _fitter?.Dispose();
            _fitter = null;
            if (closeWindow) _viewModel.Close();
        }

        private void OnHostRender()
        {
            _fitter?.RequestRender();
        }
    }
}
