/*
 * Filters picks during a mouse-driven move and reports pointer movement through an event.
 * Crease-marked elements pass in any view, and every element passes in a top or bottom view.
 * Otherwise only elements in the levels category pass. Each reference is accepted, and
 * PositionChanged is raised with its model point unless a stored cursor position lies within three
 * pixels of the current one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Drawing;
using System.Windows.Forms;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters;

internal class MoveByMouseSelectionFiler : ISelectionFilter
{
    private Point? _lastCursorPosition = null;
    private readonly ElementCategoryFilter _workPlaneFilter;
    private readonly UIDocument _uiDoc;
    private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;

    /// <summary>
    /// Receives the model-space point from AllowReference, so handlers run while the pick is still
    /// in progress.
    /// </summary>
    public event Action<XYZ> PositionChanged;

    public MoveByMouseSelectionFiler(UIDocument uiDocument)
    {
        _uiDoc = uiDocument;
        _workPlaneFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
        _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
    }

    public bool AllowElement(Element elem)
    {
        if (_envCreaseMarkStorage.IsMarked(elem))
        {
            return true;
        }
        if (IsTopOrBottomView())
        {
            return true;
        }
        return _workPlaneFilter.PassesFilter(elem);
    }

    private bool IsTopOrBottomView()
    {
        // Normalizing lets a view direction of any length compare with the unit Z axis; for
        // example, (0, 0, 5) becomes (0, 0, 1) and counts as a top view.
        var normalViewDirection = _uiDoc.ActiveGraphicalView.ViewDirection.Normalize();
        if (normalViewDirection.IsAlmostEqualTo(XYZ.BasisZ))
        {
            return true;
        }
        if (normalViewDirection.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
        {
            return true;
        }
        return false;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        if (_lastCursorPosition != null)
        {
            if (!IsPositionChanged(Cursor.Position, _lastCursorPosition))
            {
                return true;
            }
        }

        PositionChanged?.Invoke(position);
        // The reference is accepted whether or not the event was raised.
        return true;
    }

    /// <summary>
    /// A missing position on either side counts as a move. Otherwise a move needs a change of more
    /// than 3 pixels on one axis, so a shift of 3 is ignored and a shift of 4 is reported.
    /// </summary>
    private bool IsPositionChanged(Point? position, Point? lastCursorPosition)
    {
        if (lastCursorPosition == null || position == null)
        {
            return true;
        }
        var position_ = (Point)position;
        var lastPosition = (Point)lastCursorPosition;
        if (Math.Abs(position_.X - lastPosition.X) > 3)
        {
            return true;
        }
        if (Math.Abs(position_.Y - lastPosition.Y) > 3)
        {
            return true;
        }
        return false;
    }
}
