/*
 * Handles an external event that raises the "Height Offset" parameter on the Symbol of the
 * currently selected RevitSession.PendingEdits entry, inside its own transaction. Any failure,
 * including a bad SelectedIndex, is swallowed silently.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// 内部类：杂项事件处理器
/// </summary>
internal sealed class ParameterNudgeHandler : IExternalEventHandler
{
    public static ExternalEvent RequestEvent;
    
    /// <summary>
    /// 获取名称
    /// </summary>
    public string GetName()
    {
        return "微调墙高";
    }

    /// <summary>
    /// 执行微调墙高操作
    /// </summary>
    public void Execute(UIApplication app)
    {
        if (!DocumentValidator.IsActiveDocumentValid(app))
        {
            return;
        }
        try
        {
            // 获取当前选中的模块
            SolidGroupBuilder 当前模块 = RevitSession.PendingEdits[RevitSession.SelectedIndex];
            using (Transaction 事 = new Transaction(RevitSession.ActiveDocument))
            {
                事.Start("微调墙高");
                
                // 获取Symbol参数并修改高度值
                Parameter 参数 = 当前模块.Instance.Symbol.LookupParameter("Height Offset");
                if (参数 != null)
                {
                    // 增加0.1毫米
                    double 当前高度 = 参数.AsDouble();
                    // Revit stores lengths internally in feet, so 0.1 mm becomes 0.1 / 304.8 ≈
                    // 0.000328 ft before being added.
                    当前高度 += 0.1 / 304.8;
                    参数.Set(当前高度);
                }
                事.Commit();
            }
        }
        catch
        {
        }
    }
}
