/*
 * Responds to the changes it is registered for by raising the shared external event returned by
 * ExternalEventProvider, so the follow-up work runs later, outside the updater. It does nothing
 * during synchronization or in documents DocumentGuard reports as disabled. It swallows any
 * exception.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using FilledRegionMy.Common;

/// <summary>
/// 拓扑几何图形更改更新程序
/// </summary>
internal sealed class TopoGeometryChangeUpdater : IUpdater
{
    /// <summary>
    /// 拓扑几何图形更改更新程序id
    /// </summary>
    private readonly UpdaterId _updateId;

    /// <summary>
    /// 拓扑几何图形更改更新程序
    /// </summary>
    /// <param name="addInId"></param>
    public TopoGeometryChangeUpdater(AddInId addInId)
    {
        _updateId = new UpdaterId(addInId, new Guid(Data.TopoGeometryChangeUpdaterGuid));
    }

    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="data"></param>
    public void Execute(UpdaterData data)
    {
        try
        {
            if (SyncState.IsSynchronizing)
            {
                return;
            }

            if(DocumentGuard.IsDocumentDisabled(data.GetDocument()))
            {
                return;
            }

            //获取注册的外部事件
            ExternalEvent eve = ExternalEventProvider.GetExternalEvent();

            //如果事件不是挂起的
            if (!eve.IsPending)
            {
                // Raising only when no request is pending collapses several changes made before
                // the event runs into a single request.
                eve.Raise();
            }
        }
        catch
        {
            //ignore
        }
    }

    /// <summary>
    /// 获取其他信息
    /// </summary>
    /// <returns></returns>
    public string GetAdditionalInformation()
    {
        return "FilledRegionMy.TopoGeometryChangeUpdater";
    }

    /// <summary>
    /// 更改优先级
    /// </summary>
    /// <returns></returns>
    public ChangePriority GetChangePriority()
    {
        // Uses the same priority group as FloorTypeDuplicateUpdater.
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    /// <summary>
    /// 更新id
    /// </summary>
    /// <returns></returns>
    public UpdaterId GetUpdaterId()
    {
        return _updateId;
    }

    /// <summary>
    /// 更新程序名称
    /// </summary>
    /// <returns></returns>
    public string GetUpdaterName()
    {
        return "表皮修改变化实时监测";
    }
}
