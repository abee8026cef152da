namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The requests the softscape tool queues for its handler (RevitEventBridge.Submit, RequestHandler).
/// None is the default phase AppConfig starts with; blu and blv only set a pending action.
/// </summary>
internal enum CommandId
{
    None,
    Idle,
    Environment,
    StartPlanting,
    PlantingStarted,
    PlantingFinished,
    ManagePlantingGroups,
    DrawRegion,
    DrawRegions,
    PickArea,
    PickBoundary,
    PickElement,
    EditLoop,
    AddVertex,
    DeleteVertex,
    Delete,
    DeleteArea,
    DeleteSelected,
    DeleteMarkers,
    IntersectionEditor,
    ReconcileAreas,
    Rebuild,
    Apply,
    ApplyEdit,
    Undo,
    Redo,
    Finish,
    Cancel,
    Close,
    CreateGroupsAndClose,
    NotImplemented,
    blu,
    blv
}
