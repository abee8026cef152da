/*
 * Adds setters to Revit's external event handler so a post-selection callback and selection
 * arguments can be given to it.
 */
using Autodesk.Revit.UI;
using MatchSlope.Common;

namespace MatchSlope.Events
{
  public interface IExtendedExtrenalEventHandler : IExternalEventHandler
  {
    void SetPostCommand(PostCommand postCommand);

    void SetSelectionArgs(SelectionArgs args);
  }
}
