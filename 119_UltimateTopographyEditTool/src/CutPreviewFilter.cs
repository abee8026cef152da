/*
 * Acts as a Revit selection filter during a pick. AllowElement rejects any element whose id is in
 * the ignore list. AllowReference, called as the cursor moves over candidates, sends the screen
 * cursor position to the highlighter. Once the cursor has moved at least 2 pixels on either axis,
 * it asks the plane cutter for a point from the picked position and the active view direction, and
 * may move geometry toward that point. The only state kept between calls is the last handled
 * cursor position.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Point = System.Drawing.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CutPreviewFilter : ISelectionFilter
{
    private readonly Document _document;
    private readonly XYZ _центрРабочейПлокости;
    private readonly IPlaneCutter _осиДвериПросвет;
    private readonly bool _выполнитьСмещение;
    private readonly IList<ElementId> _игнорируемыеТочки;
    private readonly UIDocument _uidoc;
    private readonly IElementMover _обменДвер;
    private readonly IPointSelectorEventHandler _обработчикФасадОбщие;
    /// <summary>
    /// Null until the first AllowReference call, so that first call always does the full work.
    /// </summary>
    private Point? _последнаяПозицкия;
    private readonly IInitializer2 _логгирования;


    public CutPreviewFilter(UIDocument uidoc, IPointSelectorEventHandler обработчикФасадОбщие, IPlaneCutter осиДвериПросвет,
        XYZ центрРабочейПлокости, IElementMover обменДвер,
        bool выполнитьСмещение, IList<ElementId> игнорируемыеТочки, IInitializer2 логгирования)
    {
        _uidoc = uidoc;
        _обработчикФасадОбщие = обработчикФасадОбщие;
        _осиДвериПросвет = осиДвериПросвет;
        _document = uidoc.Document;
        _центрРабочейПлокости = центрРабочейПлокости;
        _обменДвер = обменДвер;
        _выполнитьСмещение = выполнитьСмещение;
        _игнорируемыеТочки = игнорируемыеТочки;
        _логгирования = логгирования;
    }


    public bool AllowElement(Element elem)
    {
        // Elements in the ignore list can never be picked. The list is scanned on every candidate
        // the cursor passes over.
        return !_игнорируемыеТочки.Contains(elem.Id);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        if (_обработчикФасадОбщие.HandlePointSelection())
        {
            _обработчикФасадОбщие.HandlePointSelection();
        }
        _логгирования.HighlightAtPoint(Cursor.Position);
        Point позиция = Cursor.Position;

        // Skips the point computation and any move when the cursor barely moved, but still returns
        // true so the reference stays pickable.
        if (ПозицииСовпадают(позиция, _последнаяПозицкия))
        {
            return true;
        }

        _последнаяПозицкия = позиция;

        XYZ узел = _осиДвериПросвет.ПолучитьТочкуПересеченияСФасадом(position, _uidoc.ActiveView.ViewDirection);
        СмещениеТочкиПросветВПростенке(узел);

        return true;
    }

    private bool ПозицииСовпадают(Point текущаяПозиция, Point? последняяПозиция)
    {
        if (последняяПозиция == null) return false;

        // Example: last (100,100) and current (101,99) give differences of 1 and 1, so they match.
        // (102,100) gives an X difference of 2, so it does not.
        return Math.Abs(текущаяПозиция.X - последняяПозиция.Value.X) < 2 &&
               Math.Abs(текущаяПозиция.Y - последняяПозиция.Value.Y) < 2;
    }


    private void СмещениеТочкиПросветВПростенке(XYZ узел)
    {
        // No move happens when the cutter returned no point or when moving was turned off at
        // construction.
        if (узел == null) return;

        if (!_выполнитьСмещение) return;

        _обменДвер.MoveBy(_центрРабочейПлокости, узел);

        // Regenerate comes before the refresh so the view shows the moved geometry.
        _document.Regenerate();

        _uidoc.RefreshActiveView();
    }
}
