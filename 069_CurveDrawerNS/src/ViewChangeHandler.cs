/*
 * View change source that gets a view activator at construction. It keeps the active view, a
 * subscription flag and a callback that receives the changed view.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

internal sealed class ViewChangeHandler : IViewChangeSource
{
   private readonly IViewActivator _viewActivator;
   private UIApplication _uiApplication;
   private Document _document;
   private View _activeView;
   private bool _isSubscribed;
   private Action<View> _onViewChanged;

   public ViewChangeHandler( IViewActivator viewActivator )
   {
      _viewActivator = viewActivator;
   }
}
