/*
 * Single shared coordinator for a selection workflow. CreateInstance builds the instance once,
 * wrapping a ShapeByTopographyHandler, and later calls only swap in a new UIApplication, post
 * command and selection arguments. StartSelection then opens a modeless settings window placed
 * over Revit and runs the handler with the given references. CreateInstance must come first, or
 * _ext is still null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorleLin.Common;
using DorleLin.MVVM.View;
using WindowLocationProviderNS;
using Window = System.Windows.Window;

namespace DorleLin.Events.SourceSelectionEvent
{
    public class SelectionEvent
    {
        private SelectionEvent(
            UIApplication uiapp,
            PostCommand postMethod,
            SelectionArgs args )
        {
            _uiapp = uiapp;
            _args = args;

            _exEvent = new ShapeByTopographyHandler();
            _exEvent.SetPostCommand( postMethod );
            _exEvent.SetSelectionArgs( args );
        }

        public static SelectionEvent Instance => _ext;

        public static void CreateInstance(
            UIApplication uiapp,
            PostCommand postMethod,
            SelectionArgs args )
        {
            // Repeat calls keep the same handler object and only reconfigure it.
            if (_ext == null)
                _ext = new SelectionEvent( uiapp, postMethod, args );
            else
                _ext.UpdateEventHandler( uiapp, postMethod, args );
        }

        private void UpdateEventHandler(
            UIApplication uiapp,
            PostCommand postMethod,
            SelectionArgs args )
        {
            _uiapp = uiapp;
            _args = args;
            _exEvent.SetPostCommand( postMethod );
            _exEvent.SetSelectionArgs( args );
        }

        public static void StartSelection( IList<Reference> selectedReferences )
        {
            _ext.StartInternal( selectedReferences );
        }

        private void StartInternal( IList<Reference> selectedReferences )
        {
            // Show does not block, so the window is already open when the references are handed
            // over and the handler runs.
            ShowWindow().Show();
            _exEvent.SetSelectedReferences( selectedReferences );
            _exEvent.Execute( _uiapp );
        }

        private Window ShowWindow()
        {
            var view = new SelectionView();
            var winHelper = new WindowInteropHelper( view );

            // Owning the window by Revit's main window keeps it in front of Revit and minimized
            // with it.
            SetupIntergationWithRevit( ref winHelper );
            SetPosition( view );

            var doc = _uiapp.ActiveUIDocument.Document;
            var vm = new ShapeSettingsViewModel(
                TEXT_STRINGS.ApplyToSelectedItems,
                TEXT_STRINGS.ApplyToSelectedItems,
                doc );

            // A refresh closes the window.
            vm.AddRefreshRequested(
                delegate { view.Close(); } );

            ShapeSettingsFacade.Initialize( vm );

            // The view model gets the view, and the view gets the view model as DataContext, after
            // the close-on-refresh hook is attached.
            vm.view = view;
            view.DataContext = vm;
            return view;
        }

        private void SetupIntergationWithRevit( ref WindowInteropHelper winHelper )
        {
            winHelper.Owner = _uiapp.MainWindowHandle;
        }

        private void SetPosition( Window view )
        {
            var point = WindowLocationProvider.GetLocationPoint( _uiapp );

            // Manual placement makes Left and Top, taken straight from the provider's point,
            // decide where the window opens.
            view.WindowStartupLocation = WindowStartupLocation.Manual;            
            view.Left = point.X;
            view.Top = point.Y;
        }
        

        #region Private fields

        private IExtendedExtrenalEventHandler _exEvent;
        /// <summary>
        /// Null until the first CreateInstance call.
        /// </summary>
        private static SelectionEvent _ext;

        private UIApplication _uiapp;
        private SelectionArgs _args;

        #endregion
    }
}
