/*
 * UI state handler tracking the last tick time and command, a tick count, running and idle flags,
 * and a tick callback.
 */
#region Namespaces

using System;
using Autodesk.Revit.UI;

#endregion

internal sealed class TickTimer : IUiStateHandler
{
   private DateTime _lastTick;
   private string _lastCommand;
   private long _tickCount;
   private bool _isRunning;
   private UIApplication _uiApplication;
   private UIDocument _uiDocument;
   private bool _isIdle;
   private Action _onTick;
}
