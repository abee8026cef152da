/*
 * Implements Revit's ISelectionFilter to follow hovering during a pick rather than to accept
 * picks, because AllowReference returns false on every path. AllowElement defers to an optional
 * predicate. AllowReference first checks the reference against the context, then compares the
 * cursor position and the reference with those stored on the previous call. ReferenceAllowed fires
 * for each reference that passes the context check. ReferenceHighlighted fires, and the open views
 * refresh, only when both the cursor position and the reference differ from the stored ones. The
 * last cursor position and the last reference persist between calls.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed partial class CurveSelectionFilter2 : ISelectionFilter
    {
        public event Action<Reference> ReferenceHighlighted;

        public event Action ReferenceAllowed;

        private readonly UIApplication _uiapp;
        private readonly DrawerContext _context;
        private readonly Func<Element, bool> _elementFilter;
        private readonly bool _strict;
        private readonly Document _doc;
        private Reference _lastReference;
        private System.Drawing.Point? _lastCursorPosition;
        private int? _lastReferenceKey;
        /// <summary>
        /// Guards writes to the stored cursor position and the stored reference.
        /// </summary>
        private object _lock = new object();

        public CurveSelectionFilter2(UIApplication uiapp, DrawerContext context, Func<Element, bool> elementFilter, bool strict)
        {
            _uiapp = uiapp;
            _context = context;
            _elementFilter = elementFilter;
            _strict = strict;
            _doc = _uiapp.ActiveUIDocument.Document;
            _lastReference = null;
            _lastCursorPosition = null;
            _lastReferenceKey = null;
        }

        public bool AllowElement(Element elem)
        {
            // A null predicate allows every element.
            return _elementFilter?.Invoke(elem) ?? true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // A reference that fails the context check raises no event and changes no stored
            // state.
            if (!_context.IsReferenceAllowed(_doc, reference, _uiapp.ActiveUIDocument.ActiveGraphicalView))
            {
                return false;
            }

            ReferenceAllowed?.Invoke();

            System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;
            // On a match, the call ends after ReferenceAllowed and before any stored value
            // changes.
            if (IsSameCursorPosition(cursorPosition, _lastCursorPosition))
            {
                return false;
            }

            lock (_lock)
            {
                _lastCursorPosition = cursorPosition;
            }

            int referenceKey = GetReferenceKey(reference);
            // The key is computed before the comparison but stored only after a new reference is
            // found.
            if (IsSameReference(reference, _lastReference, referenceKey))
            {
                return false;
            }

            lock (_lock)
            {
                _lastReference = reference;
            }

            _lastReferenceKey = referenceKey;
            ReferenceHighlighted?.Invoke(reference);
            // The views refresh only on this path, so they are not redrawn while the hover stays
            // on the same reference.
            _uiapp.ActiveUIDocument.UpdateAllOpenViews();
            return false;
        }
    }
