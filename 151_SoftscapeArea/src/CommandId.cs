namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The requests the softscape tool queues for its handler (RevitEventBridge.Submit, RequestHandler):
/// the window's view model, the handler and the controller name one request under different names,
/// which stand for one value here. None (the phase AppConfig starts with) is the pick of an area to
/// edit, which shows the window; Idle (the planting manager is open) submits nothing more; blu and
/// blv (undo and redo) only set a pending action.
/// </summary>
internal enum CommandId
{
    None,
    PickElement = None,
    Idle,
    PlantingStarted = Idle,
    DrawRegion,
    DrawRegions = DrawRegion,
    Environment = DrawRegion,
    PickBoundary,
    PickArea = PickBoundary,
    ApplyEdit,
    EditLoop = ApplyEdit,
    IntersectionEditor,
    AddVertex = IntersectionEditor,
    DeleteMarkers,
    DeleteVertex = DeleteMarkers,
    DeleteSelected,
    Delete = DeleteSelected,
    DeleteArea = DeleteSelected,
    StartPlanting,
    ManagePlantingGroups = StartPlanting,
    PlantingFinished,
    Finish = PlantingFinished,
    NotImplemented,
    ReconcileAreas = NotImplemented,
    CreateGroupsAndClose,
    Apply = CreateGroupsAndClose,
    Close,
    Cancel = Close,
    Rebuild,
    Undo,
    blu = Undo,
    Redo,
    blv = Redo
}
