/*
 * Shows the alignment editor's control-point markers as Revit in-canvas temporary graphics.
 * Construction stores the document and edit mode, writes the plain and highlighted marker images
 * to the temp folder, then registers and activates a handler server under a fixed id. Each marker
 * is tracked in hiddenKeys by control-point guid together with the control id the graphics manager
 * returned, so later calls update or remove that control rather than adding another. Refresh
 * brings the markers in line with the edit mode's highlighted points, and the last two methods
 * hand work on to the editor window's undo/redo control and UI handler.
 */
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

internal sealed partial class TemporaryGraphicsController
{
    /// <summary>
    /// The most recently constructed controller; each new construction replaces it.
    /// </summary>
    public static TemporaryGraphicsController Current;
    private MultiServerService graphicsService;
    public bool IsEnabled = true;
    /// <summary>
    /// Fixed id read from the string table; it names both the handler server and the marker image
    /// files, so every instance shares them.
    /// </summary>
    private Guid serverId = new Guid(StringTable.Get(-1649577691));
    private Document document;
    private UIDocument uiDocument;
    private AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode;
    private TemporaryGraphicsHandler handler;
    private TemporaryGraphicsManager graphicsManager;
    /// <summary>
    /// One entry per control point that has a marker; ShowMarker looks the guid up first, so a
    /// point is not given a second control.
    /// </summary>
    private List<HiddenKeyState> hiddenKeys = new List<HiddenKeyState>();
    /// <summary>
    /// Outline colour of both marker images.
    /// </summary>
    private System.Drawing.Color accentColor = System.Drawing.Color.FromArgb(0, 128, 128);
    private System.Drawing.Color baseColor = System.Drawing.Color.Black;
    /// <summary>
    /// Opaque fill of the highlighted marker, taken from the setup's blue; the plain fill is set in
    /// the constructor.
    /// </summary>
    private System.Drawing.Color highlightColor = System.Drawing.Color.FromArgb(255, AlignmentSetup.BlueColor.Red, AlignmentSetup.BlueColor.Green, AlignmentSetup.BlueColor.Blue);
    /// <summary>
    /// Side of the square marker bitmap in pixels; with 18 the circle starts 2 px in and is 14 px
    /// across.
    /// </summary>
    private int fontSize = 18;

    public TemporaryGraphicsController(Document document, AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
    {
        this.document = document;
        uiDocument = new UIDocument(document);
        this.editMode = editMode;
        // Must run before the RefreshGraphics calls below, or the plain image would be drawn with
        // the initial black instead of the setup's spare black.
        baseColor = System.Drawing.Color.FromArgb(255, AlignmentSetup.SpareBlackColor.Red, AlignmentSetup.SpareBlackColor.Green, AlignmentSetup.SpareBlackColor.Blue);
        Current = this;
        // rebuild is true for both images, so files left from an earlier session are always
        // redrawn with the current colours.
        RefreshGraphics(false, true);
        RefreshGraphics(true, true);
        handler = new TemporaryGraphicsHandler(serverId);
        graphicsService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService) as MultiServerService;
        // The server is added only when its id is not yet registered, so a second controller does
        // not register the same id again.
        bool flag = !graphicsService.GetRegisteredServerIds().Any((Guid id) => id == serverId);
        if (flag)
        {
            graphicsService?.AddServer(handler);
        }
        // Even a registered server draws nothing until its id is in the active list, so the id is
        // appended and the whole list is set back.
        IList<Guid> list = graphicsService?.GetActiveServerIds();
        bool flag2 = !list.Any((Guid id) => id == serverId);
        if (flag2)
        {
            list.Add(serverId);
            graphicsService?.SetActiveServers(list);
        }
    }

    #region TemporaryHandler
    /// <summary>
    /// Minimal external server that the temporary graphics service accepts; its name, description
    /// and vendor come from the string table, and its id is the one passed in.
    /// </summary>
    public sealed class TemporaryGraphicsHandler : ITemporaryGraphicsHandler, IExternalServer
    {
        private Guid serverId;
        public TemporaryGraphicsHandler(Guid serverId)
        {
            this.serverId = serverId;
        }

        /// <summary>
        /// Clicks on markers are ignored.
        /// </summary>
        public void OnClick(TemporaryGraphicsCommandData data) { }

        public string GetName()
        {
            return StringTable.Get(-1649577847);
        }
        public string GetDescription()
        {
            return StringTable.Get(-1649577769);
        }
        public string GetVendorId()
        {
            return StringTable.Get(-1649577678);
        }
        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService;
        }
        public Guid GetServerId()
        {
            return serverId;
        }
    }
    #endregion

    #region Overlay
    /// <summary>
    /// One control point's marker in the overlay: the point's guid, the id the graphics manager
    /// gave its control, where it stands and whether it is drawn highlighted.
    /// </summary>
    private sealed class HiddenKeyState
    {
        public Guid Key;
        public int ControlId;
        public XYZ Position;
        public bool IsHighlighted;
    }

    private string baseImagePath;
    private string highlightImagePath;

    /// <summary>
    /// Draws the marker image (highlighted or plain) into the temporary folder; with rebuild
    /// false an image already written is kept.
    /// </summary>
    public void RefreshGraphics(bool highlighted, bool rebuild)
    {
        // The file name is the server id in N format (32 hex digits, no hyphens) followed by
        // _highlight.png or _base.png, so the two images never share a file.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), serverId.ToString("N") + (highlighted ? "_highlight.png" : "_base.png"));
        // With rebuild false, an image already on disk is reused and nothing is drawn.
        if (rebuild || !System.IO.File.Exists(path))
        {
            // A drawing or save failure is only traced; the path below is still recorded, so
            // markers may then point to a missing file.
            try
            {
                using var bitmap = new System.Drawing.Bitmap(fontSize, fontSize);
                using var graphics = System.Drawing.Graphics.FromImage(bitmap);
                using var fill = new System.Drawing.SolidBrush(highlighted ? highlightColor : baseColor);
                using var outline = new System.Drawing.Pen(accentColor, 2);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.FillEllipse(fill, 2, 2, fontSize - 4, fontSize - 4);
                graphics.DrawEllipse(outline, 2, 2, fontSize - 4, fontSize - 4);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.WriteLine(exception);
            }
        }
        // Only the slot for the requested variant changes; the other image path keeps its value.
        if (highlighted)
            highlightImagePath = path;
        else
            baseImagePath = path;
    }

    /// <summary>
    /// The manager is fetched on first use and cached; ??= assigns only while the field is still
    /// null.
    /// </summary>
    private TemporaryGraphicsManager Manager => graphicsManager ??= TemporaryGraphicsManager.GetTemporaryGraphicsManager(document);

    /// <summary>Shows the point's marker at the position, adding its control on first use.</summary>
    private void ShowMarker(Guid key, XYZ position, bool highlighted)
    {
        // With markers disabled or no position, nothing changes, and an existing marker stays
        // where it was.
        if (!IsEnabled || position == null) return;
        HiddenKeyState state = hiddenKeys.FirstOrDefault(k => k.Key == key);
        var data = new InCanvasControlData(highlighted ? highlightImagePath : baseImagePath, position);
        if (state == null)
        {
            // With no active graphical view the control is added under InvalidElementId; a new
            // control needs no separate visibility call.
            hiddenKeys.Add(new HiddenKeyState { Key = key, ControlId = Manager.AddControl(data, uiDocument.ActiveGraphicalView?.Id ?? ElementId.InvalidElementId), Position = position, IsHighlighted = highlighted });
            return;
        }
        // An existing control is updated in place and made visible again, since it may have been
        // hidden.
        state.Position = position;
        state.IsHighlighted = highlighted;
        Manager.UpdateControl(state.ControlId, data);
        Manager.SetVisibility(state.ControlId, true);
    }

    /// <summary>Marks the control point as highlighted at the position.</summary>
    public void HighlightControlPoint(Guid key, XYZ position) => ShowMarker(key, position, true);

    /// <summary>Moves the highlighted control point's marker to its new position.</summary>
    public void Refresh(Guid key, XYZ position) => ShowMarker(key, position, true);

    /// <summary>Moves a point's marker, if it has one, keeping how it is drawn.</summary>
    public void UpdatePointPosition(Guid key, XYZ position)
    {
        // Points without a marker are skipped, so this never creates a marker.
        HiddenKeyState state = hiddenKeys.FirstOrDefault(k => k.Key == key);
        if (state != null)
            ShowMarker(key, position, state.IsHighlighted);
    }

    /// <summary>
    /// Draws the markers again from the edit mode's alignment: its highlighted control points
    /// keep a marker, the others lose theirs.
    /// </summary>
    public void Refresh()
    {
        // A missing edit mode, alignment, structure or point list gives an empty list, and Refresh
        // then removes every marker.
        var highlighted = editMode?.Alignment?.Structure?.ControlPoints?.Where(static c => c.IsHighlighted).ToList() ?? new List<AlignmentCreator.Common.Modes.EditMode.Data.Trajectory.ControlPoint>();
        // ToList copies the stale entries first, because removing from hiddenKeys while
        // enumerating it would throw.
        foreach (HiddenKeyState state in hiddenKeys.Where(k => highlighted.All(c => c.Guid != k.Key)).ToList())
        {
            Manager.RemoveControl(state.ControlId);
            hiddenKeys.Remove(state);
        }
        // Each highlighted point gets its marker at the position combined with its elevation,
        // which adds or moves it.
        foreach (var controlPoint in highlighted)
            ShowMarker(controlPoint.Guid, controlPoint.Position.Flat(controlPoint.GetElevation()), true);
    }

    /// <summary>Follows the edit mode's selection: its selected control points are marked.</summary>
    public void UpdateSelectedElementsData()
    {
        // Selected items that are not control points are ignored; with no edit mode or selection
        // nothing happens.
        var selected = editMode?._currentSelectedElements?.OfType<AlignmentCreator.Common.Modes.EditMode.Data.Trajectory.ControlPoint>().ToList();
        if (selected == null) return;
        // Markers are only added or moved here; points that leave the selection keep theirs until
        // Refresh or ClearTemporaryGraphics.
        foreach (var controlPoint in selected)
            ShowMarker(controlPoint.Guid, controlPoint.Position.Flat(controlPoint.GetElevation()), true);
    }

    /// <summary>Removes every marker this controller shows.</summary>
    public void ClearTemporaryGraphics()
    {
        // Each control is removed through the manager before the list is cleared, so no control is
        // left without an entry.
        foreach (HiddenKeyState state in hiddenKeys)
            Manager.RemoveControl(state.ControlId);
        hiddenKeys.Clear();
    }

    /// <summary>Hands the alignment's edit history to the editor window's undo/redo control.</summary>
    public void RefreshUndoRedoControl()
    {
        // Passes the manager's undo and redo states; nothing happens when no window or control is
        // open.
        AlignmentCreator.Common.UIController.UIControlHandler.Window?.UndoRedoControl?.UpdateUndoRedoControl(
            AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.UndoStates,
            AlignmentCreator.Common.States.AlignmentStates.AlignmentStatesManager.RedoStates);
    }

    /// <summary>Refreshes the editor's view while it stays in the current mode.</summary>
    public void CallUpdateViewMode()
    {
        // The flag is set before Raise, so the handler sees it when it runs.
        AlignmentCreator.Common.UIController.UIControlHandler.StayInCurrentMode = true;
        AlignmentCreator.Common.UIController.UIControlHandler.Instance?.Raise();
    }
    #endregion
}
