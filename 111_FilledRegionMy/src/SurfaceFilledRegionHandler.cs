/*
 * Rebuilds the view-specific filled regions tied to a set of host elements when Revit runs this
 * external event. SetElements must supply a non-empty list before the event runs, because Execute
 * reads the document from its first element. Execute filters the hosts and asks the user to
 * confirm, unless an answer was remembered in Data.savedStatusModify. For each host it then
 * deletes the recorded view-specific regions and prunes the host's stored records through
 * IdentityStorage. It recreates regions in the owner views of the deleted ones, all within one
 * transaction group.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;

/// <summary>
/// 刷新填充区域外部事件
/// </summary>
internal sealed class SurfaceFilledRegionHandler : IExternalEventHandler
{
    /// <summary>
    /// 事件列表
    /// </summary>
    private List<Element> _eventElements;

    /// <summary>
    /// 文件
    /// </summary>
    private Document _document;

    public SurfaceFilledRegionHandler()
    {
    }

    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="app">UIApplication</param>
    public void Execute(UIApplication app)
    {
        //文件
        _document = _eventElements.First().Document;
        List<Element> listUpdate = GetUpdateElements();
        if (!listUpdate.Any())
        {
            return;
        }

        // The remembered answer works three ways: null asks every time, false skips the refresh
        // silently, and true refreshes without asking.
        if (!Data.savedStatusModify.HasValue)
        {
            if (!IsModifyChecked()) return;
        }
        else if (!Data.savedStatusModify.Value)
        {
            return;
        }

        using TransactionGroup tran = new TransactionGroup(_document);
        tran.Start(Localizer.Translate("FilledRegionMy_RefreshFilledRegionExternalEvent_01"));
        //刷新填充区域
        listUpdate.ForEach(RefreshFilledRegion);
        // Assimilate merges the inner transactions into a single undo entry carrying the group's
        // name.
        tran.Assimilate();
    }

    /// <summary>
    /// 获取更新元素
    /// </summary>
    /// <returns></returns>
    private List<Element> GetUpdateElements()
    {
        // Floor and RoofBase derive from HostObject, so in effect any host object or family
        // instance passes.
        List<Element> listUpdate = _eventElements.Where(x => x is Floor or RoofBase or HostObject or FamilyInstance).ToList();
        return listUpdate;
    }

    /// <summary>
    /// 询问是否更新填充区域
    /// </summary>
    /// <returns></returns>
    private bool IsModifyChecked()
    {
        // No is the default button and cancellation is disabled, so the dialog ends only with Yes
        // or No. The verification checkbox lets that choice be remembered.
        TaskDialog taskDialog = new TaskDialog(Localizer.Translate("FilledRegionMy_RefreshFilledRegionExternalEvent_03"))
        {
            MainContent = Localizer.Translate("FilledRegionMy_RefreshFilledRegionExternalEvent_04"),
            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
            CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
            DefaultButton = TaskDialogResult.No,
            AllowCancellation = false,
            VerificationText = Localizer.Translate("FilledRegionMy_RefreshFilledRegionExternalEvent_05"),
            TitleAutoPrefix = false
        };
        TaskDialogResult result = taskDialog.Show();
        bool isModify = result == TaskDialogResult.Yes;
        //如果勾选了不再提示
        if (taskDialog.WasVerificationChecked())
        {
            // The choice is stored only when the checkbox is ticked. Later runs then take the
            // remembered branch in Execute and skip the dialog.
            Data.savedStatusModify = isModify;
        }

        return isModify;
    }

    /// <summary>
    /// 刷新填充区域
    /// </summary>
    /// <param name="element"></param>
    private void RefreshFilledRegion(Element element)
    {
        //获取单个表皮的填充区域
        List<Element> listFilledRegion = GetOneFilledRegionElement(element);
        //获取填充区域类型
        List<Element> listKHXHTemplates = GetFilledRegionTypeElements(listFilledRegion.Cast<FilledRegion>().ToList());
        //清理表皮记录的元素
        IdentityStorage.PruneHostedElements(element);
        //删除填充区域
        DeleteFilledRegions(listFilledRegion);
        //创建填充区域
        CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(_document, listKHXHTemplates.Select(x => x.Id).ToList(), element.Id);
    }

    /// <summary>
    /// 如果删除填充区域
    /// </summary>
    /// <param name="listFilledRegion"></param>
    private void DeleteFilledRegions(List<Element> listFilledRegion)
    {
        // Skips opening a transaction when the host has no recorded regions.
        if (!listFilledRegion.Any())
        {
            return;
        }

        using Transaction tran = new Transaction(_document);
        tran.Start("FilledRegionMy_RefreshFilledRegionExternalEvent_02");
        _document.Delete(listFilledRegion.Select(x => x.Id).ToList());
        tran.Commit();
    }

    /// <summary>
    /// 获取一个填充区域元素
    /// </summary>
    /// <param name="element"></param>
    /// <returns></returns>
    private List<Element> GetOneFilledRegionElement(Element element)
    {
        // RefreshFilledRegion casts these elements to FilledRegion, so every view-specific element
        // recorded for the host must be one.
        List<Element> listFilledRegion = IdentityStorage.GetHostedElements(element).Where(x => x.ViewSpecific).ToList();
        return listFilledRegion;
    }

    private List<Element> GetFilledRegionTypeElements(List<FilledRegion> listFilledRegion)
    {
        // Maps each region to the view that owns it. These ids are what CreateFilledRegion
        // receives, so the regions are recreated in the same views. The same view appears more
        // than once when several regions share it.
        List<Element> listKhxhTemplate = listFilledRegion.Where(x => x.ViewSpecific).Select(x => x.OwnerViewId).
            Select(x => _document.GetElement(x)).ToList();
        return listKhxhTemplate;
    }

    /// <summary>
    /// 获取名称
    /// </summary>
    /// <returns></returns>
    public string GetName()
    {
        return "更新表皮外部事件";
    }

    /// <summary>
    /// 添加监控表皮类型
    /// </summary>
    /// <param name="eventElements">元素</param>
    public void SetElements(List<Element> eventElements)
    {
        // The list is kept by reference and is only read when Execute runs.
        _eventElements = eventElements;
    }
}
