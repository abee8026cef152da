using System.Collections.Generic;
using Autodesk.Revit.UI;

internal interface IMessagePresenter
{
    /// <summary>
    /// Shows the collected messages to the user.
    /// </summary>
    void ShowMessages(UIApplication uiApp, IList<string> messages);
}
