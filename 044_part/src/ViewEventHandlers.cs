/*
 * Keeps the main window and the session state in step with Revit's view-activation,
 * document-closing and application-closing events. When a view of a valid document activates, an
 * external event is raised and the window is shown; otherwise the window is hidden. Window calls
 * are wrapped so their exceptions are ignored.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls;

/// <summary>
/// 显示事件处理器类
/// </summary>
internal static class ViewEventHandlers
{
    /// <summary>
    /// 主窗口视图激活
    /// </summary>
    public static void OnViewActivating(object sender, Autodesk.Revit.UI.Events.ViewActivatingEventArgs e)
    {
        if (DocumentValidator.IsDocumentValid(e.NewActiveView.Document))
        {
            // The ExternalEventRequest status returned by Raise is handed to SetPendingRequest;
            // the handler itself runs later, when Revit services the event.
            RevitSession.SetPendingRequest(ExternalEventHandler2.ExternalEventRequest.Raise());
            if (CommandRouter.MainWindow != null)
            {
                try { CommandRouter.MainWindow.Show(); } catch {}
            }
        }
        else
        {
            if (CommandRouter.MainWindow != null)
            {
                try { CommandRouter.MainWindow.Hide(); } catch {}
            }
        }
    }
    
    /// <summary>
    /// 文档关闭
    /// </summary>
    public static void OnDocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
    {
        if (DocumentValidator.IsDocumentValid(e.Document))
        {
            if (CommandRouter.MainWindow != null)
            {
                try { CommandRouter.MainWindow.Close(); } catch {}
            }
            RevitSession.ReleaseSession();
        }
    }
    
    /// <summary>
    /// 应用程序关闭
    /// </summary>
    public static void OnApplicationClosing(object sender, Autodesk.Revit.UI.Events.ApplicationClosingEventArgs e)
    {
        // Unlike document closing, application shutdown releases the session without checking any
        // document.
        RevitSession.ReleaseSession();
    }
}
