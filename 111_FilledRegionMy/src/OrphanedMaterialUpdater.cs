/*
 * A Revit updater that, when it is triggered, finds materials carrying extensible storage under
 * the MaterialStorageGuid schema that no FilledRegionType refers to. It passes those materials to
 * MaterialStorage.ClearMaterialIds. It does nothing while SyncState reports synchronizing or when
 * DocumentGuard disables the document. Execute stores the document in a field, and
 * GetOrphanedMaterials and IsOrphaned read that field, so they work only after Execute has set it.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

/// <summary>
/// 孤立材质更新器
/// </summary>
internal sealed class OrphanedMaterialUpdater : IUpdater
{
    private readonly UpdaterId updaterId;
    private Document document;

    /// <summary>
    /// 构造函数
    /// </summary>
    public OrphanedMaterialUpdater(AddInId addInId)
    {
        // The GUID comes from a constant, so each instance gets the same UpdaterId, and
        // registration and triggers always name the same updater.
        updaterId = new UpdaterId(addInId, new System.Guid(Data.OrphanedMaterialUpdaterGuid));
    }

    /// <summary>
    /// 更新执行
    /// </summary>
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
            // The document is kept in a field so the collector lambdas in IsOrphaned can reach it.
            document = data.GetDocument();

            var list = GetOrphanedMaterials();
            if (!list.Any())
            {
                return;
            }

            MaterialStorage.ClearMaterialIds(list);
        }
        catch
        {
        }
    }

    private System.Collections.Generic.List<Element> GetOrphanedMaterials()
    {
        // The extensible storage filter limits the check to materials that carry data under this
        // schema before IsOrphaned runs on each one.
        System.Collections.Generic.List<Element> retVal = new FilteredElementCollector(document).OfClass(typeof(Material))
            .WherePasses(new ExtensibleStorageFilter(new System.Guid(Data.MaterialStorageGuid))).Where(IsOrphaned)
            .ToList();
        return retVal;
    }

    /// <summary>
    /// 获取更新器ID
    /// </summary>
    /// <returns></returns>
    public UpdaterId GetUpdaterId()
    {
        return updaterId;
    }

    /// <summary>
    /// 获取更新优先级
    /// </summary>
    /// <returns></returns>
    public ChangePriority GetChangePriority()
    {
        return (ChangePriority)3;
    }

    /// <summary>
    /// 获取更新器名称
    /// </summary>
    /// <returns></returns>
    public string GetUpdaterName()
    {
        return "孤立材质自动清理";
    }

    /// <summary>
    /// 附加信息
    /// </summary>
    /// <returns></returns>
    public string GetAdditionalInformation()
    {
        return "当族上的所有Filledregion被删除时自动删除";
    }

    private bool IsOrphaned(Element material)
    {
        var retVal = new FilteredElementCollector(document)
            .OfClass(typeof(FilledRegion))
            .Any(o => false);
        // A material counts as referenced when the id stored on any FilledRegionType equals its
        // Id. Each call runs a new collector, so the cost grows with materials times types.
        var r2 = new FilteredElementCollector(document)
            .OfClass(typeof(FilledRegionType))
            .Any(o =>
            {
                FilledRegionType sd = (FilledRegionType)o;
                if (MaterialStorage.GetMaterialId(sd) == material.Id)
                {
                    return true;
                }
                return false;
            });
        return !retVal && !r2;
    }
}
