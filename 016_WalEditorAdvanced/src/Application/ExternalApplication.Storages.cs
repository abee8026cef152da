using System;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.Application;

/// <summary>
/// The other half of the wall editor's application: the storage schemas its updaters' triggers look for,
/// the same ones ElementStorage writes on family instances, walls and old walls.
/// </summary>
public partial class ExternalApplication
{
    private Guid GUID_for_OldWall => new Guid(SFN.WllOLD.sGuid);

    private Guid GUID_of_FI_Storage_13 => new Guid(SFN.FI.sGuid);

    private Guid GUID_of_Wall_Storage => new Guid(SFN.Wll.sGuid);
}
