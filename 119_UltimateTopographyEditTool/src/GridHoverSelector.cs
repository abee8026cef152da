/*
 * Tracks the mouse over a 3D view by projecting point controls and crease lines to screen pixels
 * and sorting them into a grid of 50-pixel cells, so hover and rectangle tests only look at nearby
 * items. BeginSelection (or PickItems) records the document, finds the first open 3D view, loads
 * the visible point controls and crease lines and builds the grid. The mouse-move, rectangle and
 * pick callbacks handed to pickHandler then read that grid, and a MouseHook created for
 * HookMessage.Tab calls OnCycleKey to step through hover candidates. Crease-line highlight changes
 * are kept in highlightedCreaseLine and unhighlightedCreaseLine and pushed out through toolContext
 * and commandHandler. The grid is rebuilt whenever the view's window rectangle differs from the
 * one last indexed, and SelectItems merges every source of picked items before Stop ends the
 * session.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Point = System.Drawing.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Initialize sizes the grid once, but the callbacks read trackedView, document, candidates and
/// rectangleItems, which are first set by BeginSelection, so a selection must be started before
/// they fire.
/// </summary>
internal sealed class GridHoverSelector : IInitializer2
{
    private readonly IDirectContextServer directContextServer;
    private readonly IOptionsHolder optionsHolder;
    private readonly IPickHandler pickHandler;
    private readonly ISelectionFilterFactory selectionFilterFactory;
    private readonly ICurveIndex curveIndex;
    private readonly IToolCommandHandler commandHandler;
    private readonly IToolContext toolContext;
    private readonly IMarkable markable;
    private readonly IGeometryOperations geometryOperations;
    private readonly IScreenPointConverter screenPointConverter;
    private readonly ISelectionHandler2 selectionHandler;
    private readonly BoundsProviderBase boundsProvider;
    private readonly ISettingsProvider settingsProvider;
    private readonly IElementSelector elementSelector;
    /// <summary>
    /// Visible point controls loaded in BeginSelection; IndexPoints relies on their order matching
    /// the screen-point array, and Stop sets this to null.
    /// </summary>
    private IList<PointGraphicControl> pointControls;
    /// <summary>
    /// Grid width and height in cells, from integer division by 50. A 1930-pixel-wide bounds gives
    /// 38 columns, so the last 30 pixels fall outside the grid.
    /// </summary>
    private int columnCount;
    private int rowCount;
    /// <summary>
    /// Indexed [row, column]. ResetGrid replaces every cell with a new empty GridCell before each
    /// rebuild.
    /// </summary>
    private GridCell[,] cells;
    /// <summary>
    /// Point controls currently highlighted by the drag rectangle; OnRectangleChanged diffs against
    /// this list, and ClearRectangleHighlight empties it.
    /// </summary>
    private IList<PointGraphicControl> rectangleItems;
    private IEditCommand hoveredItem;
    /// <summary>
    /// True while a callback is changing highlight state; SelectItems waits for it to drop before
    /// reading rectangleItems and hoveredItem.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Set by SelectItems while it gathers results so that OnMouseMoved and OnRectangleChanged
    /// return at once and leave the state alone.
    /// </summary>
    private bool isSuspended;
    private IList<CreaseLine> creaseLines;
    /// <summary>
    /// The crease line newly highlighted and the one just unhighlighted during the current event;
    /// GetCreaseLineChange reports them as a pair.
    /// </summary>
    private IEditCommand highlightedCreaseLine;
    private IEditCommand unhighlightedCreaseLine;
    /// <summary>
    /// Reset at the start of each mouse or Tab event and set by Highlight or ClearHighlight when a
    /// crease line is involved; it triggers the refresh command in the finally blocks.
    /// </summary>
    private bool creaseHighlightChanged;
    private MouseHook mouseHook;
    private GridCell hoveredCell;
    /// <summary>
    /// Hover candidates around the cursor, nearest first; candidateIndex is the position OnCycleKey
    /// moves through them.
    /// </summary>
    private IList<IEditCommand> candidates;
    /// <summary>
    /// Last processed cursor position, used by IsNearPrevious to skip moves under 2 pixels.
    /// </summary>
    private Point? lastPosition;
    private int candidateIndex;
    private GridCell displayedCell;
    private IList<PointGraphicControl> displayedItems;
    private Document document;
    private UIDocument uiDocument;
    /// <summary>
    /// Model point produced by OnPick and read through GetPickedPoint; BeginSelection sets it back
    /// to null.
    /// </summary>
    private XYZ pickedPoint;
    private UIView trackedView;
    /// <summary>
    /// Screen pixel origin of the grid, taken from boundsProvider; every cell index is (pixel -
    /// origin) / 50.
    /// </summary>
    private int gridLeft;
    private int gridTop;
    /// <summary>
    /// Window rectangle the grid was last built for. Null makes IsSameRectangle return false, which
    /// forces a rebuild on the next event.
    /// </summary>
    private Autodesk.Revit.DB.Rectangle lastWindowRectangle;
    /// <summary>
    /// Corners from the last rectangle event, read by GetRectangleElements when the Unhighlight
    /// mode replaces the picked elements.
    /// </summary>
    private Point? rectangleStart;
    private Point? rectangleEnd;

    public GridHoverSelector(IDirectContextServer directContextServer, IOptionsHolder optionsHolder, IPickHandler pickHandler, ISelectionFilterFactory selectionFilterFactory, ICurveIndex curveIndex, IToolCommandHandler commandHandler, IToolContext toolContext, IMarkable markable, IGeometryOperations geometryOperations, IScreenPointConverter screenPointConverter, ISelectionHandler2 selectionHandler, BoundsProviderBase boundsProvider, ISettingsProvider settingsProvider, IElementSelector elementSelector)
    {
        this.directContextServer = directContextServer;
        this.optionsHolder = optionsHolder;
        this.pickHandler = pickHandler;
        this.selectionFilterFactory = selectionFilterFactory;
        this.curveIndex = curveIndex;
        this.commandHandler = commandHandler;
        this.toolContext = toolContext;
        this.markable = markable;
        this.geometryOperations = geometryOperations;
        this.screenPointConverter = screenPointConverter;
        this.selectionHandler = selectionHandler;
        this.boundsProvider = boundsProvider;
        this.settingsProvider = settingsProvider;
        this.elementSelector = elementSelector;
    }

    /// <summary>
    /// Item 1 is the crease line that lost the highlight and item 2 the one that gained it during
    /// the last hover change; either can be null.
    /// </summary>
    public System.ValueTuple<IEditCommand, IEditCommand> GetCreaseLineChange() => new System.ValueTuple<IEditCommand, IEditCommand>(unhighlightedCreaseLine, highlightedCreaseLine);

    public void Initialize(UIControlledApplication application)
    {
        directContextServer.__nf572abfca3ad2ee2c720b6e2();
        // RebuildGrid is passed to directContextServer, so the grid can also be rebuilt from there
        // with a view and transform.
        directContextServer.__nf572abfca3ad2ee2c720b6e2(RebuildGrid);
        System.Drawing.Rectangle bounds = boundsProvider.__n5ee17571923b2993f53f665a();
        // With bounds 1930 x 1080 this gives 38 columns and 21 rows. Partial cells at the right
        // and bottom are dropped.
        columnCount = bounds.Width / 50;
        rowCount = bounds.Height / 50;
        gridLeft = bounds.Left;
        gridTop = bounds.Top;
        cells = new GridCell[rowCount, columnCount];
        lastWindowRectangle = null;
    }

    /// <summary>
    /// Runs only when something is hovered and its __n5190d5b9988f65b9bedd195c check passes. A null
    /// snap point ends it without changing the tool state. Otherwise it applies PointPicked and
    /// runs the command.
    /// </summary>
    private void OnPick()
    {
        if (hoveredItem == null) return;
        if (!hoveredItem.__n5190d5b9988f65b9bedd195c()) return;
        pickedPoint = ComputeSnapPoint();
        if (pickedPoint == null) return;
        toolContext.ApplyState(CommandId.PointPicked);
        commandHandler.RunWithoutContext();
    }

    /// <summary>
    /// Profile points are tested before crease lines. Any other item type yields null, so OnPick
    /// ignores it.
    /// </summary>
    private XYZ ComputeSnapPoint()
    {
        IProfilePoint profilePoint = hoveredItem as IProfilePoint;
        if (profilePoint != null) return ProjectProfilePoint(profilePoint);
        CreaseLine creaseLine = hoveredItem as CreaseLine;
        if (creaseLine != null) return ProjectOnCreaseLine(creaseLine);
        return null;
    }

    /// <summary>
    /// Uses the screen-space line stored by IndexCreaseLines, which is null for very short lines.
    /// It projects the current cursor pixel onto that line, for example cursor (105, 40) on a line
    /// from (100, 50) to (200, 50) gives (105, 50). The converter turns that pixel back into a
    /// model point, which is then intersected along the active view's direction.
    /// </summary>
    private XYZ ProjectOnCreaseLine(CreaseLine creaseLine)
    {
        Line line = creaseLine.GetProjectionLine();
        if (line == null) return null;
        Point cursor = Cursor.Position;
        XYZ projected = line.Project(new XYZ((double)cursor.X, (double)cursor.Y, 0.0)).XYZPoint;
        XYZ modelPoint = screenPointConverter.ToModelPoint(trackedView, uiDocument.ActiveGraphicalView, projected.X, projected.Y);
        return geometryOperations.GetPlaneIntersection(modelPoint, uiDocument.ActiveGraphicalView.ViewDirection);
    }

    private XYZ ProjectProfilePoint(IProfilePoint profilePoint)
    {
        return geometryOperations.GetPlaneIntersection(profilePoint.__ncdef21ae084d37dc8e89f513(), uiDocument.ActiveGraphicalView.ViewDirection);
    }

    /// <summary>
    /// Tab handler. When the hovered item is a crease line that is the only candidate, it runs
    /// SelectCreaseLine instead of cycling. Otherwise it moves to the next candidate, wrapping
    /// round. The finally block refreshes the crease highlight even when the method returns early.
    /// </summary>
    private void OnCycleKey()
    {
        try
        {
            creaseHighlightChanged = false;
            if (hoveredItem == null) return;
            if (hoveredItem is CreaseLine && candidates.Count == 1)
            {
                toolContext.ApplyState(CommandId.SelectCreaseLine);
                commandHandler.RunWithoutContext();
                return;
            }
            candidateIndex = NextIndex(candidateIndex, candidates.Count);
            IEditCommand next = candidates.Any() ? candidates[candidateIndex] : null;
            SetHoveredItem(next);
        }
        finally
        {
            if (creaseHighlightChanged)
            {
                toolContext.ApplyState(CommandId.RefreshCreaseHighlight);
                commandHandler.RunWithoutContext();
            }
        }
    }

    /// <summary>
    /// Wraps to 0 at the end: index 2 with count 3 gives 0.
    /// </summary>
    private int NextIndex(int index, int count)
    {
        int next = index + 1;
        if (next < count) return next;
        return 0;
    }

    /// <summary>
    /// Repeats the release calls of Shutdown on pickHandler and the hook, then hands the three
    /// callbacks and OnCycleKey over again. The hook part is skipped until StartTracking has
    /// created it.
    /// </summary>
    public void Attach()
    {
        pickHandler?.__n5479a81d35b9b04d46952373();
        pickHandler?.__n7c6d87a137f7e7afecca5f70();
        if (pickHandler != null)
        {
            pickHandler.__na6c1826fe3ce37e551f19b02(OnMouseMoved);
            pickHandler.__na6c1826fe3ce37e551f19b02(OnRectangleChanged);
            pickHandler.__na6c1826fe3ce37e551f19b02(OnPick);
        }
        if (mouseHook != null)
        {
            mouseHook.hhu();
            mouseHook.hhx();
            mouseHook.hhu(OnCycleKey);
        }
    }

    /// <summary>
    /// Binds pickHandler to the main window and gives it the three callbacks. It then creates a
    /// hook that listens only for Tab on the same window handle and attaches OnCycleKey.
    /// </summary>
    public void StartTracking(UIApplication application)
    {
        pickHandler.__n7c6d87a137f7e7afecca5f70(application.MainWindowHandle);
        pickHandler.__n5479a81d35b9b04d46952373();
        pickHandler.__n7c6d87a137f7e7afecca5f70(OnMouseMoved);
        pickHandler.__n7c6d87a137f7e7afecca5f70(OnRectangleChanged);
        pickHandler.__n7c6d87a137f7e7afecca5f70(OnPick);
        mouseHook = new MouseHook(new List<HookMessage>() { HookMessage.Tab }, application.MainWindowHandle.ToInt64());
        mouseHook.hhv();
        mouseHook.hhu();
        mouseHook.hht(OnCycleKey);
    }

    /// <summary>
    /// Drag-rectangle callback. After a rebuild check it drops the hover, then compares the
    /// controls inside the new rectangle with rectangleItems. Controls that just entered get Undo,
    /// the same call Highlight uses, and controls that left get Redo. Controls that stay inside are
    /// not touched again.
    /// </summary>
    private void OnRectangleChanged(Point? start, Point? end)
    {
        if (isSuspended) return;
        rectangleStart = start;
        rectangleEnd = end;
        try
        {
            isUpdating = true;
            if (!IsSameRectangle(trackedView.GetWindowRectangle(), lastWindowRectangle))
            {
                RebuildGrid(trackedView, GetViewTransform(document, trackedView));
            }
            // ClearHighlight reads hoveredItem, so it must run before hoveredItem is cleared.
            ClearHighlight();
            hoveredItem = null;
            hoveredCell = null;

            IList<PointGraphicControl> items = CollectItemsInRectangle(start, end);

            foreach (PointGraphicControl item in items.Except(rectangleItems).ToList())
            {
                item.Undo();
            }

            foreach (PointGraphicControl item in rectangleItems.Except(items).ToList())
            {
                item.Redo();
            }

            rectangleItems = items;
        }
        finally
        {
            isUpdating = false;
        }
    }

    private void ClearRectangleHighlight()
    {
        foreach (PointGraphicControl item in rectangleItems)
        {
            item.Redo();
        }
        rectangleItems.Clear();
    }

    /// <summary>
    /// Scans only the cells overlapped by the rectangle's bounding box, then tests each control's
    /// own pixel. With the origin at 0, corners (30, 120) and (140, 10) give columns 0 to 2, rows 0
    /// to 2, X 30 to 140 and Y 10 to 120. Corner cells are clamped into the grid, so a rectangle
    /// partly off the grid still scans the border cells. Crease lines in those cells are skipped by
    /// OfType.
    /// </summary>
    private IList<PointGraphicControl> CollectItemsInRectangle(Point? start, Point? end)
    {
        if (!start.HasValue || !end.HasValue) return new List<PointGraphicControl>();

        int minX = Math.Min(start.Value.X, end.Value.X);
        int maxX = Math.Max(start.Value.X, end.Value.X);
        int minY = Math.Min(start.Value.Y, end.Value.Y);
        int maxY = Math.Max(start.Value.Y, end.Value.Y);

        int startColumn = (start.Value.X - gridLeft) / 50;
        int endColumn = (end.Value.X - gridLeft) / 50;
        int firstColumn = Math.Min(startColumn, endColumn);
        firstColumn = ClampColumn(firstColumn);
        int lastColumn = Math.Max(startColumn, endColumn);
        lastColumn = ClampColumn(lastColumn);

        int startRow = (start.Value.Y - gridTop) / 50;
        int endRow = (end.Value.Y - gridTop) / 50;
        int firstRow = Math.Min(startRow, endRow);
        firstRow = ClampRow(firstRow);
        int lastRow = Math.Max(startRow, endRow);
        lastRow = ClampRow(lastRow);

        // ハイライト対象のelementを取得
        List<PointGraphicControl> result = new List<PointGraphicControl>();
        for (int row = firstRow; row <= lastRow; row++)
        {
            for (int column = firstColumn; column <= lastColumn; column++)
            {
                List<PointGraphicControl> items = cells[row, column].GetCellMembers()
                    .OfType<PointGraphicControl>()
                    .Where(item => IsInRange(item.GetCursorPoint(), minY, maxY, minX, maxX)).ToList();
                result.AddRange(items);
            }
        }
        return result;
    }

    /// <summary>
    /// The bounds are inclusive, and a control with no cursor point never matches. Note the
    /// parameter order puts Y before X.
    /// </summary>
    private bool IsInRange(Point? point, int minY, int maxY, int minX, int maxX)
    {
        if (!point.HasValue) return false;
        if (point.Value.X < minX || point.Value.X > maxX) return false;
        if (point.Value.Y < minY || point.Value.Y > maxY) return false;
        return true;
    }

    /// <summary>
    /// Clamps into 0 to rowCount - 1.
    /// </summary>
    private int ClampRow(int row)
    {
        if (row < 0) return 0;
        if (row > rowCount - 1) return rowCount - 1;
        return row;
    }

    /// <summary>
    /// Clamps into 0 to columnCount - 1.
    /// </summary>
    private int ClampColumn(int column)
    {
        if (column < 0) return 0;
        if (column > columnCount - 1) return columnCount - 1;
        return column;
    }

    /// <summary>
    /// Mouse-move callback. The rebuild check runs before the jitter filter, so the grid follows
    /// window changes even on tiny moves. A processed move resets the cycle position, drops any
    /// rectangle highlight, rebuilds candidates from the 3x3 cells around the cursor and hovers the
    /// nearest one.
    /// </summary>
    private void OnMouseMoved(Point? position)
    {
        if (isSuspended) return;
        try
        {
            if (!IsSameRectangle(trackedView.GetWindowRectangle(), lastWindowRectangle))
            {
                RebuildGrid(trackedView, GetViewTransform(document, trackedView));
            }

            // A move from (100, 100) to (101, 99) is ignored, but one to (102, 100) is processed.
            // Ignored moves leave lastPosition unchanged, so slow drift counts from the last
            // processed point.
            if (IsNearPrevious(lastPosition, position)) return;

            lastPosition = position;
            isUpdating = true;
            creaseHighlightChanged = false;

            unhighlightedCreaseLine = null;
            highlightedCreaseLine = null;
            candidateIndex = 0;
            hoveredCell = GetCellAt(position);
            ClearRectangleHighlight();
            candidates = GetCandidates(hoveredCell, position);
            IEditCommand first = candidates.FirstOrDefault();
            SetHoveredItem(first);
        }
        finally
        {
            isUpdating = false;
            // Only a crease-line highlight change needs the extra command run; point controls are
            // highlighted directly through Undo and Redo.
            if (creaseHighlightChanged)
            {
                pickHandler.__n5479a81d35b9b04d46952373();
                toolContext.ApplyState(CommandId.RefreshCreaseHighlight);
                toolContext.ApplyState(ToolStatus.Highlighting);
                commandHandler.RunWithoutContext();
            }
        }
    }

    /// <summary>
    /// A null previous rectangle counts as different, which forces a rebuild.
    /// </summary>
    private bool IsSameRectangle(Autodesk.Revit.DB.Rectangle current, Autodesk.Revit.DB.Rectangle previous)
    {
        if (previous == null) return false;
        return
            (current.Left == previous.Left) &&
            (current.Top == previous.Top) &&
            (current.Right == previous.Right) &&
            (current.Bottom == previous.Bottom);
    }

    /// <summary>
    /// Null clears the hover. Hovering the same item again does nothing, so no crease flags are set
    /// for it. For a new item, the old highlight is cleared before hoveredItem is replaced, because
    /// ClearHighlight works on the current value.
    /// </summary>
    private void SetHoveredItem(IEditCommand item)
    {
        if (item == null)
        {
            ClearHighlight();
            hoveredItem = null;
            return;
        }
        if (hoveredItem != null && hoveredItem == item) return;
        ClearHighlight();
        Highlight(item);
        hoveredItem = item;
    }

    /// <summary>
    /// True only when both positions exist and differ by less than 2 pixels on each axis.
    /// </summary>
    private bool IsNearPrevious(Point? previous, Point? current)
    {
        if (!previous.HasValue || !current.HasValue) return false;
        if (Math.Abs(previous.Value.X - current.Value.X) >= 2) return false;
        if (Math.Abs(previous.Value.Y - current.Value.Y) >= 2) return false;
        return true;
    }

    /// <summary>
    /// Returns null for a missing position or one outside the grid. C# integer division truncates
    /// toward zero, so pixels up to 49 left of or above the origin still map to index 0.
    /// </summary>
    private GridCell GetCellAt(Point? position)
    {
        if (!position.HasValue) return null;
        Point point = position.Value;
        int column = (point.X - gridLeft) / 50;
        if (column < 0 || column > columnCount - 1) return null;
        int row = (point.Y - gridTop) / 50;
        if (row < 0 || row > rowCount - 1) return null;
        return cells[row, column];
    }

    /// <summary>
    /// Point controls are highlighted at once through Undo. A crease line is only recorded, so the
    /// refresh command can draw it later. Other item types are ignored.
    /// </summary>
    private void Highlight(IEditCommand item)
    {
        if (item is PointGraphicControl control)
        {
            control.Undo();
        }
        else if (!(item is CreaseLine))
        {
            return;
        }
        else
        {
            highlightedCreaseLine = item;
            creaseHighlightChanged = true;
        }
    }

    /// <summary>
    /// Mirror of Highlight for the current hoveredItem: Redo for point controls, recording for
    /// crease lines, nothing when there is no hover.
    /// </summary>
    private void ClearHighlight()
    {
        if (hoveredItem == null) return;
        if (hoveredItem is PointGraphicControl control)
        {
            control.Redo();
        }
        else if (!(hoveredItem is CreaseLine))
        {
            return;
        }
        else
        {
            unhighlightedCreaseLine = hoveredItem;
            creaseHighlightChanged = true;
        }
    }

    /// <summary>
    /// Distinct removes crease lines that sit in several neighbouring cells. Items with no distance
    /// are dropped, and the rest are sorted nearest first. OrderBy is stable, so ties keep the
    /// order of the cells.
    /// </summary>
    private IList<IEditCommand> GetCandidates(GridCell cell, Point? position)
    {
        if (cell == null) return new List<IEditCommand>();
        if (!position.HasValue) return new List<IEditCommand>();
        return GetNeighborCells(cell)
            .SelectMany(neighbor => neighbor.GetCellMembers())
            .Distinct()
            .Select(item => (item, GetDistance(item, position.Value)))
            .Where(entry => entry.Item2 != null)
            .Where(entry => entry.Item2 != null)
            .OrderBy(entry => entry.Item2.Value)
            .Select(entry => entry.Item1).ToList();
    }

    /// <summary>
    /// Returns up to nine cells. At the grid's corner cell (0, 0) only four exist.
    /// </summary>
    private IList<GridCell> GetNeighborCells(GridCell cell)
    {
        // 周囲のセル情報を取得
        List<GridCell> neighbors = new List<GridCell>();

        for (int rowOffset = -1; rowOffset < 2; rowOffset++)
        {
            int row = cell.GetRow() + rowOffset;
            if (row < 0 || row > rowCount - 1) continue;
            for (int columnOffset = -1; columnOffset < 2; columnOffset++)
            {
                int column = cell.GetColumn() + columnOffset;
                if (column < 0 || column > columnCount - 1) continue;
                neighbors.Add(cells[row, column]);
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Distance in screen pixels for the two supported types, or null for anything else;
    /// GetCandidates drops the nulls.
    /// </summary>
    private double? GetDistance(IEditCommand item, Point point)
    {
        if (item is PointGraphicControl control)
        {
            return control.GetDistanceTo(point);
        }
        else if (item is CreaseLine creaseLine)
        {
            return creaseLine.DistanceToPoint(point);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The rectangle is recorded before indexing so that later events compare against it. Points
    /// are indexed before crease lines, on a freshly reset grid.
    /// </summary>
    private void RebuildGrid(UIView view, Transform transform)
    {
        lastWindowRectangle = view.GetWindowRectangle();
        ResetGrid();
        IndexPoints(view, transform);
        IndexCreaseLines(view, transform);
    }

    /// <summary>
    /// Each crease line goes into the cells of both endpoints. CreateSegments then yields one
    /// EdgeSegment per row or column index crossed between those cells. Where the screen line meets
    /// an edge's curve, the intersection's other coordinate gives the column (horizontal edge) or
    /// the row (vertical edge). The line is added to the cells at mcl() and mcl() - 1. For example,
    /// endpoints in columns 1 and 4 of the same row give vertical edges 2, 3 and 4.
    /// </summary>
    private void IndexCreaseLines(UIView view, Transform transform)
    {
        // 計算に使用するカーブを取得
        List<XYZ> startPoints = creaseLines.Select(creaseLine => creaseLine.hbc()).ToList();
        List<XYZ> endPoints = creaseLines.Select(creaseLine => creaseLine.hbe()).ToList();

        Point[] startScreenPoints = ToScreenPoints(view, transform, startPoints);
        Point[] endScreenPoints = ToScreenPoints(view, transform, endPoints);
        if (startScreenPoints.Length < creaseLines.Count || endScreenPoints.Length < creaseLines.Count) return;

        for (int index = 0; index < creaseLines.Count; index++)
        {
            CreaseLine creaseLine = creaseLines[index];

            Point startPoint = startScreenPoints[index];
            Point endPoint = endScreenPoints[index];
            int startRow = (startPoint.Y - gridTop) / 50;
            int startColumn = (startPoint.X - gridLeft) / 50;
            int endRow = (endPoint.Y - gridTop) / 50;
            int endColumn = (endPoint.X - gridLeft) / 50;
            AddToCell(startRow, startColumn, creaseLine);
            AddToCell(endRow, endColumn, creaseLine);

            IList<EdgeSegment> rowEdges = CreateSegments(startRow, endRow, Axis.Horizontal);
            IList<EdgeSegment> columnEdges = CreateSegments(startColumn, endColumn, Axis.Vertical);
            List<EdgeSegment> edges = rowEdges.Concat(columnEdges).ToList();

            XYZ start = new XYZ((double)startPoint.X, (double)startPoint.Y, 0.0);
            XYZ end = new XYZ((double)endPoint.X, (double)endPoint.Y, 0.0);
            // Endpoints closer than this in pixels get a null projection line, so CreateBound is
            // not called on them. ProjectOnCreaseLine then returns null and a pick on such a line
            // does nothing.
            Line screenLine = start.DistanceTo(end) < 0.0032808398950131233 ? null : Line.CreateBound(start, end);
            creaseLine.SetProjectionLine(screenLine);

            // A null line stays in its endpoint cells, but it is not spread along any edges.
            if (screenLine == null) continue;

            foreach (EdgeSegment edge in edges)
            {
                XYZ intersection = CurveIntersectionExtensions.IntersectCurves(screenLine, edge.hhj()).FirstOrDefault();
                if (intersection == null) continue;
                if (edge.mcm().Equals(Axis.Horizontal))
                {
                    int column = (int)((intersection.X - gridLeft) / 50.0);
                    AddToCell(edge.mcl(), column, creaseLine);
                    AddToCell(edge.mcl() - 1, column, creaseLine);
                }
                else
                {
                    int row = (int)((intersection.Y - gridTop) / 50.0);
                    AddToCell(row, edge.mcl(), creaseLine);
                    AddToCell(row, edge.mcl() - 1, creaseLine);
                }
            }
        }
    }

    /// <summary>
    /// From 4 to 1 this gives indexes 2, 3 and 4, the upper index of each boundary crossed. Equal
    /// indexes give an empty list.
    /// </summary>
    private IList<EdgeSegment> CreateSegments(int from, int to, Axis axis)
    {
        if (from == to) return new List<EdgeSegment>();
        int lower = Math.Min(from, to);
        int upper = Math.Max(from, to);
        List<EdgeSegment> segments = new List<EdgeSegment>();
        for (int index = lower + 1; index <= upper; index++)
        {
            segments.Add(new EdgeSegment(index, 50, axis));
        }
        return segments;
    }

    /// <summary>
    /// Accepts only rows 1 to rowCount - 1 and columns 1 to columnCount - 1. Any other index,
    /// including those of off-grid endpoints, is dropped without notice.
    /// </summary>
    private void AddToCell(int row, int column, CreaseLine creaseLine)
    {
        if (row <= 0) return;
        if (column <= 0) return;
        if (row >= rowCount) return;
        if (column >= columnCount) return;
        cells[row, column].GetCellMembers().Add(creaseLine);
    }

    /// <summary>
    /// Each rebuild starts from empty cells, so items from an earlier layout do not linger.
    /// </summary>
    private void ResetGrid()
    {
        for (int row = 0; row < rowCount; row++)
        {
            for (int column = 0; column < columnCount; column++)
            {
                cells[row, column] = new GridCell(row, column);
            }
        }
    }

    /// <summary>
    /// Each control is put into exactly one cell, the one holding its screen point. That is why
    /// CollectItemsInRectangle does not need Distinct.
    /// </summary>
    private void IndexPoints(UIView view, Transform transform)
    {
        Point[] screenPoints = ToScreenPoints(view, transform, pointControls.Select(control => control.hjc()).ToList());
        if (!CollectionHelper.ebu(screenPoints)) return;

        for (int index = 0; index < pointControls.Count; index++)
        {
            PointGraphicControl control = pointControls[index];
            Point screenPoint = screenPoints[index];

            // This is set before the bounds checks, so controls outside the grid still carry
            // current coordinates.
            control.SetCursorPoint(screenPoint);

            int column = (screenPoint.X - gridLeft) / 50;
            if (column < 0 || column > columnCount - 1) continue;

            int row = (screenPoint.Y - gridTop) / 50;
            if (row < 0 || row > rowCount - 1) continue;

            cells[row, column].GetCellMembers().Add(control);
        }
    }

    /// <summary>
    /// Each point is moved into view-local coordinates with the inverse of GetViewTransform, whose
    /// origin is zoom corner 0. Dividing by the local position of zoom corner 1 gives a fraction
    /// across the visible area, which is scaled to the window. Y is flipped because screen Y grows
    /// downward. Example: window left 100, top 50, 800 x 600, local corner 1 at (20, 15) and a
    /// point at (5, 3) give ratios 0.25 and 0.2, so the screen point is (300, 530).
    /// </summary>
    private Point[] ToScreenPoints(UIView view, Transform transform, IList<XYZ> points)
    {
        Autodesk.Revit.DB.View revitView = document.GetElement(view.ViewId) as Autodesk.Revit.DB.View;
        // Returns an empty array when graphics overrides are not allowed. IndexPoints then exits
        // early through the ebu check, and IndexCreaseLines through its length check.
        if (!revitView.AreGraphicsOverridesAllowed()) return Array.Empty<Point>();

        // 図枠に対する比率に変換して、ViewからスクリーンのUIの座標に変換
        IList<XYZ> zoomCorners = view.GetZoomCorners();
        Autodesk.Revit.DB.Rectangle windowRectangle = view.GetWindowRectangle();
        int width = windowRectangle.Right - windowRectangle.Left;
        int height = windowRectangle.Bottom - windowRectangle.Top;
        List<XYZ> localCorners = zoomCorners.Select(corner => transform.Inverse.OfPoint(corner)).ToList();
        Point[] screenPoints = new Point[points.Count];
        for (int index = 0; index < points.Count; index++)
        {
            XYZ point = points[index];
            XYZ localPoint = transform.Inverse.OfPoint(point);
            double ratioX = localPoint.X / localCorners[1].X;
            double ratioY = localPoint.Y / localCorners[1].Y;
            int screenX = (int)(windowRectangle.Left + ratioX * width);
            int screenY = (int)(windowRectangle.Top + (1.0 - ratioY) * height);
            screenPoints[index] = new Point(screenX, screenY);
        }
        return screenPoints;
    }

    /// <summary>
    /// Makes the same release calls on pickHandler and the hook as the start of Attach, but hands
    /// no callbacks back.
    /// </summary>
    public void Shutdown()
    {
        pickHandler?.__n5479a81d35b9b04d46952373();
        pickHandler?.__n7c6d87a137f7e7afecca5f70();

        mouseHook?.hhu();
        mouseHook?.hhx();
    }

    /// <summary>
    /// Builds the grid, then blocks in SelectItems until the user finishes the rectangle pick.
    /// </summary>
    public IList<IEditCommand> PickItems(UIApplication application, FilterSettings settings)
    {
        BeginSelection(application, settings);
        return SelectItems(application.ActiveUIDocument);
    }

    /// <summary>
    /// The order matters: trackedView, pointControls and creaseLines must be set before RebuildGrid
    /// reads them. When the settings are enabled, the hook and pickHandler are switched on as well.
    /// </summary>
    public void BeginSelection(UIApplication application, FilterSettings settings)
    {
        uiDocument = application.ActiveUIDocument;
        document = application.ActiveUIDocument.Document;
        pickedPoint = null;
        rectangleStart = null;
        rectangleEnd = null;
        UIDocument activeDocument = application.ActiveUIDocument;
        displayedItems = new List<PointGraphicControl>();
        if (settings.GetEnabled())
        {
            mouseHook?.hht();
        }

        hoveredCell = null;
        displayedCell = null;
        isUpdating = false;
        isSuspended = false;
        highlightedCreaseLine = null;
        unhighlightedCreaseLine = null;
        rectangleItems = new List<PointGraphicControl>();
        lastPosition = null;
        directContextServer.__nf572abfca3ad2ee2c720b6e2(activeDocument.Document);
        trackedView = FindThreeDView(activeDocument);
        directContextServer.__nf572abfca3ad2ee2c720b6e2(trackedView);
        // Keeps only the controls whose element, looked up by mcd(), is not hidden in the active
        // view.
        pointControls = optionsHolder.__n6164d20fd347bdf8d5be62aa().Where(control => !activeDocument.Document.GetElement(control.mcd()).IsHidden(activeDocument.ActiveView)).ToList();
        creaseLines = curveIndex.__n7617c9bad39de3bb62e75f09();

        if (settings.GetEnabled())
        {
            pickHandler?.__na6c1826fe3ce37e551f19b02();
        }
        ResetGrid();
        RebuildGrid(trackedView, GetViewTransform(activeDocument.Document, trackedView));
    }

    /// <summary>
    /// Draws shapes only for point controls in the cell under the point. Shapes are created for
    /// controls that just entered, and the elements of controls that left are deleted. Regenerate
    /// runs only when something changed. A cell with more than 1000 controls counts as empty, so
    /// all displayed shapes are removed.
    /// </summary>
    public void HighlightAtPoint(Point point)
    {
        GridCell cell = GetCellAt(point);
        if (cell == displayedCell) return;
        List<PointGraphicControl> cellItems = cell.GetCellMembers().OfType<PointGraphicControl>().ToList();
        if (cellItems.Count > 1000)
        {
            cellItems = new List<PointGraphicControl>();
        }
        List<PointGraphicControl> addedItems = cellItems.Where(item => !displayedItems.Contains(item)).ToList();

        // 書き換えで無いなら、図形描画の初期化で対応する
        foreach (PointGraphicControl item in addedItems)
        {
            item.CreateShape(document, markable);
        }

        // 消えた図形を削除
        List<ElementId> removedIds = displayedItems.Where(item => !cellItems.Contains(item)).Select(item => item.mcd()).Where(id => id.Value > -1).ToList();
        if (!CollectionHelper.IsNullOrEmpty(removedIds))
        {
            document.Delete(removedIds);
        }
        if (!CollectionHelper.IsNullOrEmpty(addedItems) || !CollectionHelper.IsNullOrEmpty(removedIds))
        {
            document.Regenerate();
        }
        displayedItems = cellItems;
    }

    public XYZ GetPickedPoint() => pickedPoint;

    /// <summary>
    /// Drops the hover without clearing its highlight, so the next SetHoveredItem highlights even
    /// the same item again.
    /// </summary>
    public void Restart()
    {
        hoveredItem = null;
    }

    public IEditCommand GetHoveredItem() => hoveredItem;

    /// <summary>
    /// Builds a frame with its origin at zoom corner 0 and axes along the view's right and up
    /// directions, with Z as their cross product. It returns identity when graphics overrides are
    /// not allowed, the same case in which ToScreenPoints returns no points.
    /// </summary>
    private Transform GetViewTransform(Document viewDocument, UIView view)
    {
        Autodesk.Revit.DB.View revitView = viewDocument.GetElement(view.ViewId) as Autodesk.Revit.DB.View;
        if (!revitView.AreGraphicsOverridesAllowed()) return Transform.Identity;

        Transform transform = Transform.Identity;
        transform.Origin = view.GetZoomCorners()[0];
        transform.BasisX = revitView.RightDirection.Normalize();
        transform.BasisY = revitView.UpDirection.Normalize();
        transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY).Normalize();
        return transform;
    }

    /// <summary>
    /// First open UI view whose element is a 3D view, or null if none is open.
    /// </summary>
    private UIView FindThreeDView(UIDocument activeDocument)
    {
        UIView view = activeDocument.GetOpenUIViews().FirstOrDefault(openView => activeDocument.Document.GetElement(openView.ViewId).ViewType == ViewType.ThreeD);
        return view;
    }

    /// <summary>
    /// Waits for the user's rectangle pick through the filter. In Unhighlight mode the picked
    /// elements are replaced by those from elementSelector inside the last recorded corners.
    /// Elements are mapped to items through curveIndex, and unknown ones are dropped. The result
    /// also adds the rectangle items, the hover and selectionHandler's items. If the pick throws,
    /// for example on Esc, the finally block still calls Stop and clears isSuspended before the
    /// exception leaves.
    /// </summary>
    private IList<IEditCommand> SelectItems(UIDocument activeDocument)
    {
        try
        {
            IList<Element> elements = activeDocument.Selection.PickElementsByRectangle(selectionFilterFactory.__n013261edac4d628bd720fd32());
            if (settingsProvider.GetSettings().Equals(HighlightMode.Unhighlight))
            {
                // Selectでhightlightmodeが有効のときは、再度表示しなおす
                elements = GetRectangleElements();
            }

            List<IEditCommand> pickedItems = elements
                .Select(element => new Reference(element))
                .Select(GetItemByReference)
                .Where(item => item != null)
                .ToList();

            // ハイライト対象の削除を時間差ではじくために、意図的にスレッドを待つ
            Thread.Sleep(100);

            // 当たり判定のハイライトとハイライト禁止を切り替えます
            isSuspended = true;
            while (isUpdating)
            {
                // WEBの短形リストが全て描画し終わるまで待つ
                // 描画してすぐに、カーソルを動かしても位置が正しいので
                // スレッドを一回待たせることで、より確実にする
            }
            List<IEditCommand> result = rectangleItems.Concat(pickedItems).ToList();
            if (hoveredItem != null) result.Add(hoveredItem);
            IList<IEditCommand> handlerItems = selectionHandler.__n6125e2dc29237fe78e73f9b7();
            return result.Concat(handlerItems).ToList();
        }
        finally
        {
            // Escで抜けた時に、ハイライト表示を再度する
            Stop();
            isSuspended = false;
        }
    }

    /// <summary>
    /// Empty unless both rectangle corners were recorded by OnRectangleChanged.
    /// </summary>
    private IList<Element> GetRectangleElements()
    {
        if (!rectangleStart.HasValue) return new List<Element>();
        if (!rectangleEnd.HasValue) return new List<Element>();
        return elementSelector.__ncc8914961e51a632038add63(uiDocument.ActiveGraphicalView, (rectangleStart.Value, rectangleEnd.Value));
    }

    /// <summary>
    /// Ends the session and empties the grid. Because pointControls becomes null, BeginSelection
    /// must run again before any rebuild.
    /// </summary>
    public void Stop()
    {
        directContextServer?.__nf34f370a15ecf1a466b89f59();
        pointControls = null;
        pickHandler?.__n5479a81d35b9b04d46952373();
        mouseHook?.hhu();
        ResetGrid();
    }

    /// <summary>
    /// Returns whatever curveIndex holds for the reference; SelectItems filters out the nulls.
    /// </summary>
    private IEditCommand GetItemByReference(Reference reference)
    {
        return curveIndex.GetItem(reference);
    }
}
