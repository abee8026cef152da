/*
 * Runs as a Revit external event. It records the active document, sets Common.Data.EscSender to
 * User, and posts Revit's Project Units command, which Revit runs only after Execute returns. Any
 * exception from the lookup or the post is caught and dropped without a message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DWGR;
using System;
using System.Windows.Controls;

namespace DWGRCS.RequestHandlers
{
  public class UnitsHandler : IExternalEventHandler
  {
    private Document _doc;
    private UIDocument _uidoc;

    public UnitsHandler() { }
    
    public void Execute(UIApplication uiapp)
    {
      _uidoc = uiapp.ActiveUIDocument;
      _doc =_uidoc.Document;
      Common.Data.EscSender = Common.EscSender.User;
      try
      {
        RevitCommandId postableCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.ProjectUnits);
        // LookupPostableCommandId can give null, and then nothing is posted and the handler ends
        // quietly.
        if (postableCommandId != null)
        {
          _uidoc.Application.PostCommand(postableCommandId);
        }
      }
      catch (Exception error)
      {
       
      }
    }

    public string GetName()
    {
      return "External Event Sample";
    }
  }

}
