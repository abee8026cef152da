/*
 * Reports the Revit cursor position in model coordinates while a selection is active, and drags an
 * edge-network node by however far the cursor has moved. Revit calls AllowElement during element
 * picking. Each call reads the screen cursor, converts it to a model point flattened to Z = 0, and
 * passes that point to the callback. It then moves the network by the change from the last stored
 * position. The file also holds plain drawing settings and a static identifier.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
#nullable enable
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Events;
using PlantingAreaSchedule;    // ✅ 애드인 메인 프로젝트 네임스페이스
using Newtonsoft.Json.Linq;
using Clipper = Clipper2Lib.Clipper;

internal sealed class CursorSelectionFilter : ISelectionFilter
{
    private readonly EdgeNetworkBuilder _edgeNetwork;
    private readonly ElementId _viewId;
    private XYZ _preCursorPosition;
    private readonly Action<XYZ> _onCursorMoved;

    public CursorSelectionFilter(EdgeNetworkBuilder edgeNetwork , ElementId viewId, XYZ preCursorPosition, Action<XYZ> onCursorMoved)
    {
        _edgeNetwork = edgeNetwork;
        _viewId = viewId;
        _preCursorPosition = preCursorPosition;
        _onCursorMoved = onCursorMoved;
    }

    /// <summary>
    /// Revit runs this for each element it tests, so it acts as a cursor-move hook. It returns true
    /// when coordinate conversion throws, so picking still goes on, and false only when conversion
    /// yields null.
    /// </summary>
    public bool AllowElement(Element elem)
    {
        System.Drawing.Point drawingPoint = System.Windows.Forms.Cursor.Position;
        XYZ xyz = null;

        try
        {
            UIDocument uidoc = new UIDocument(elem.Document);
            xyz = SoftscapeArea.Handlers.WindowCoordinateTransformer.FromScreenToRevit(uidoc, drawingPoint);
        }
        catch
        {
            return true;
        }

        if (xyz is null) return false;
        
        var newCursorPosition = new XYZ(xyz.X, xyz.Y, 0);

        // The callback runs before the movement check, so it gets every position, including one
        // that has not changed.
        _onCursorMoved.Invoke(newCursorPosition);

        // Example: stored (1, 2, 0) and new (1.5, 2, 0) give a delta of (0.5, 0, 0), which is
        // passed to MoveNode.
        var delta = newCursorPosition - _preCursorPosition;

        // The stored position is left as it is when the delta is near zero. Tiny moves therefore
        // add up against the old point until together they pass the tolerance.
        if (delta.IsAlmostEqualTo(XYZ.Zero)) return true;

        _edgeNetwork.MoveNode(_viewId, delta);

        _preCursorPosition = newCursorPosition;
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}

internal sealed class DrawSettings
{
    public double DefaultWidth = 7d;
    public bool IsEnabled = true;

    public Dictionary<ItemKey, string> LabelsByKey = new Dictionary<ItemKey, string>();
}

internal static class AppIdentifiers
{
    private static Guid _addinId = new(ResourceStrings.ahr(-1037880670));
}
