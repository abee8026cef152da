/*
 * Selection filter for moving by mouse. The element check rejects crease-marked elements and,
 * outside top or bottom views, anything not in the Levels category. The reference check always
 * accepts. When the screen cursor counts as moved, it also reports the hovered model point through
 * PositionChanged.
 */
using System;
using Point = System.Drawing.Point;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory.SelectionFilters
{
    internal class MoveByMouseSelectionFiler : ISelectionFilter
    {
        private Point? _lastCursorPosition;
        private readonly ElementCategoryFilter _workPlaneFilter;
        private readonly Autodesk.Revit.UI.UIDocument _uiDoc;
        private readonly IEnvCreaseMarkStorage _envCreaseMarkStorage;
        /// <summary>
        /// Receives the model-space position Revit passes to AllowReference, not the screen cursor
        /// position.
        /// </summary>
        public event Action<XYZ> PositionChanged;

        public MoveByMouseSelectionFiler(Autodesk.Revit.UI.UIDocument uiDocument)
        {
            _uiDoc = uiDocument;
            _lastCursorPosition = null;
            _workPlaneFilter = new ElementCategoryFilter(BuiltInCategory.OST_Levels);
            _envCreaseMarkStorage = IoCContainer.ResolveMain<IEnvCreaseMarkStorage>();
        }
        
        public bool AllowElement(Element elem)
        {
            // Crease-marked elements are rejected first, even in top and bottom views.
            if (_envCreaseMarkStorage.IsMarked(elem))
                return false;
            
            if (IsTopOrBottomView())
                return true;
            
            return _workPlaneFilter.PassesFilter(elem);
        }

        private bool IsTopOrBottomView()
        {
            // Normalizing makes the ±Z comparison hold for a view direction of any length;
            // IsAlmostEqualTo compares within Revit's tolerance.
            var viewDirection = _uiDoc.ActiveGraphicalView.ViewDirection.Normalize();
            
            if (viewDirection.IsAlmostEqualTo(XYZ.BasisZ))
                return true;
                
            if (viewDirection.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                return true;
                
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // The event fires when no previous cursor position is held or the cursor has moved
            // past the threshold; the method returns true either way.
            if (!_lastCursorPosition.HasValue
                || IsPositionChanged(System.Windows.Forms.Cursor.Position, _lastCursorPosition))
                PositionChanged?.Invoke(position);
            
            return true;
        }

        private bool IsPositionChanged(Point? position, Point? lastCursorPosition)
        {
            if (!lastCursorPosition.HasValue || !position.HasValue)
                return true;
            
            var pos = position.Value;
            // A move counts when it exceeds 10 screen pixels on either axis. For example, from
            // (100,100) to (105,112) the Y change of 12 counts as moved, while a move to (108,109)
            // does not.
            return Math.Abs(pos.X - lastCursorPosition.Value.X) > 10 
                   || Math.Abs(pos.Y - lastCursorPosition.Value.Y) > 10;
        }
    }
}
