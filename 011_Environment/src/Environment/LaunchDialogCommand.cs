using System;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Environment
{
 /// <summary>
 /// A ICommand implementation able to invoke
 /// an external event raising event in its argument.
 /// To use it, instantiate one and pass the
 /// ExternalEvent to be raised as argument.
 /// Bind it to a control, e.g. a Button.
 /// </summary>
 public class LaunchDialogCommand : ICommand
 {
   private readonly ExternalEvent m_ExternalEvent;

   /// <summary>
   /// The event must be created in an API context beforehand; this class only raises it.
   /// </summary>
   public LaunchDialogCommand( ExternalEvent externalEvent )
   {
     m_ExternalEvent = externalEvent;
   }

   public event EventHandler CanExecuteChanged;

   public bool CanExecute(object parameter)
   {
     // Always enabled, so CanExecuteChanged is never raised.
     return true;
   }

   public void Execute(object parameter)
   {
     // Raise only queues the handler; it runs later when Revit is idle.
     m_ExternalEvent.Raise();
   }
 }
}
