/*
 * A Revit dynamic model updater. It runs at the floors, roofs and structural walls change
 * priority. When triggered, it refreshes sketch state for the document and then handles the
 * elements Revit reports as modified.
 */
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class IsInSketchModeUpdater : UpdaterBase
{
    readonly ElementTracker elementTracker;
    readonly IToposolidAttacher toposolidAttacher;
    readonly ISurfaceProvider surfaceProvider;

    public override UpdaterKind Type
        => UpdaterKind.IsInSketchModeUpdater;

    public override ChangePriority GetChangePriority()
        => ChangePriority.FloorsRoofsStructuralWalls;

    public override string GetUpdaterName()
        => base.GetUpdaterName() + ConstantDecoder.Decode(609424309);

    public override string GetAdditionalInformation()
        => ConstantDecoder.Decode(609424345);

    /// <summary>
    /// Leaves the document untouched if the updater is suspended, is inactive, or ShouldRun returns
    /// false; the checks run in that order and the first failure ends the call.
    /// </summary>
    public override void Execute(UpdaterData data)
    {
        if (IsSuspended())
        {
            return;
        }
        if (!IsActive())
        {
            return;
        }
        if (!ShouldRun())
        {
            return;
        }
        Document document = data.GetDocument();
        // Sketch state is refreshed first, so the modified-element pass below works against the
        // updated state.
        UpdateSketchState(document);
        ProcessModifiedElements(document, data.GetModifiedElementIds());
    }
}
