/*
 * Reacts to newly added floor or wall types by stripping schema data from them. Execute does
 * nothing during synchronization, in documents DocumentGuard reports as disabled, or when nothing
 * was added. Otherwise it stores the document in a field that the element lookups depend on and
 * takes the first added element as the reference. It then gathers the added floor or wall types
 * whose type id equals the reference's and hands them to SchemaStore.DeleteSchemaEntities. Any
 * exception is swallowed, so none propagates out of the updater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FilledRegionMy.Common;

/// <summary>
/// 表皮类型副本更新程序
/// </summary>
internal sealed class FloorTypeDuplicateUpdater : IUpdater
{
    /// <summary>
    /// 表皮类型副本更新程序Id
    /// </summary>
    private readonly UpdaterId _updateId;

    /// <summary>
    /// 文件
    /// </summary>
    private Document _doc;

    /// <summary>
    /// 表皮类型副本更新程序
    /// </summary>
    /// <param name="addInId"></param>
    public FloorTypeDuplicateUpdater(AddInId addInId)
    {
        _updateId = new UpdaterId(addInId, new Guid(Data.FloorTypeDuplicateUpdaterGuid));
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

            if (DocumentGuard.IsDocumentDisabled(data.GetDocument()))
            {
                return;
            }

            if (!data.GetAddedElementIds().Any())
            {
                return;
            }
            //文件
            _doc = data.GetDocument();
            // _doc must already be set at this point, because GetElement reads it.
            List<ElementId> listAddedElementIds = data.GetAddedElementIds().ToList();
            List<Element> listAddedElements = listAddedElementIds.Select(GetElement).ToList();
            // Only the first added element decides the outcome. If it is not a floor or wall type,
            // the whole batch is ignored even when later additions are such types.
            List<Element> listAddedFloorType = FindSimilarFloorType(listAddedElementIds, listAddedElements.First());
            if (!listAddedFloorType.Any())
            {
                return;
            }

            SchemaStore.DeleteSchemaEntities(listAddedFloorType);
        }
        catch
        {
            //ignore
        }
    }

    /// <summary>
    /// 查找相似表皮类型
    /// </summary>
    /// <param name="listElementId"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    private List<Element> FindSimilarFloorType(List<ElementId> listElementId, Element element)
    {
        // A reference of any other kind yields an empty list, which makes Execute return before
        // anything is deleted.
        if (element is not (FloorType or WallType))
        {
            return new List<Element>();
        }

        List<Element> listAllKhXhTemplate = new FilteredElementCollector(_doc).OfClass(typeof(FilledRegionType))
            .ToElements().ToList();
        // Matches added types with the same type id as the reference, including the
        // reference itself.
        List<Element> listAddedFloorType = listElementId.Select(_doc.GetElement).Where(
                x => (x is FloorType or WallType) && x.GetTypeId()
                    .Equals(element.GetTypeId())).ToList();
        return listAddedFloorType;
    }

    /// <summary>
    /// 获取更新程序Id
    /// </summary>
    /// <returns></returns>
    public UpdaterId GetUpdaterId()
    {
        return _updateId;
    }

    /// <summary>
    /// 更改优先级
    /// </summary>
    /// <returns></returns>
    public ChangePriority GetChangePriority()
    {
        // Runs in the floors, roofs and structural walls priority group, the same group
        // TopoGeometryChangeUpdater uses.
        return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public string GetUpdaterName()
    {
        return "新建表皮类型与填充区域类型相同时自动复制";
    }

    public string GetAdditionalInformation()
    {
        return "FilledRegionMy.FloorTypeDuplicateUpdater";
    }

    /// <summary>
    /// 获取元素
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private Element GetElement(ElementId id)
    {
        // Resolves ids against the document stored by Execute, not against the updater data.
        return _doc.GetElement(id);
    }
}
