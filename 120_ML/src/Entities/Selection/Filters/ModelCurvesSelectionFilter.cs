/*
 * Decides which elements can be picked while the cursor moves and reports each check through the
 * Selected event. Picking works only in floor and ceiling plan views. When the active view
 * direction has a Z of exactly 0, it refuses every element and sets
 * ApplicationSettings.IsFrontOrBackView so other code can react. Between calls it remembers the
 * last cursor position and element, so it can tell whether the cursor has moved.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ML.NewPickObjectAndOptionsBar.Common;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.Entities.Selection.Filters
{
    public class ModelCurvesSelectionFilter : ISelectionFilter
    {
        public ModelCurvesSelectionFilter(UIDocument uIDocument)
        {
            _uIDocument = uIDocument;
            _cursorPrevious = new UV();
            _elementPrevious = null;
            _flagElementWasLastModelCurve = true;
        }

        /// <summary>
        /// Sets no UI document and leaves the tracking fields at their defaults.
        /// </summary>
        public ModelCurvesSelectionFilter() { }

        public event EventHandler<ElementSelectionEventArgs> Selected;

        public bool AllowElement(Element elem)
        {
            // The flag is cleared on every call and set again only when the vertical-view check
            // refuses the element.
            ApplicationSettings.IsFrontOrBackView = false;
            if (!IsViewSupportsWorkWithModelLines())
            {
                return false;
            }

            if (IsFrontOrBackView())
            {
                ApplicationSettings.IsFrontOrBackView = true;
                return false;
            }

            UIApplication uiApplication = _uIDocument.Application;
            bool elementIsModelCurve = IsElementIsModelCurve(elem);
            UV cursorNow = CommonRevitUtils.Get2dCursorCoordinate(uiApplication);

            // When the cursor has moved, the current element is reported and remembered along with
            // the new position. When it has not moved, the remembered element is reported again,
            // and it is replaced only if the current element is a model curve, so a curve under
            // the cursor keeps priority over other elements at the same spot.
            if (!CommonRevitUtils.EqualCoordinate(cursorNow, _cursorPrevious, _elementPrevious is ModelCurve))
            {
                _cursorPrevious = cursorNow;

                ModelCurve modelCurve = elem as ModelCurve;
                _elementPrevious = elem;
                Selected?.Invoke(this, new ElementSelectionEventArgs(elem, modelCurve != null));
            }
            else
            {
                Selected?.Invoke(this, new ElementSelectionEventArgs(_elementPrevious, IsElementIsModelCurve(_elementPrevious)));

                if (elementIsModelCurve)
                {
                    _elementPrevious = elem;
                }
            }

            // Once both view checks pass, every element is allowed, whether or not it is a model
            // curve; the event argument is what says so.
            return true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
        private bool IsViewSupportsWorkWithModelLines()
        {
            bool pass = IsViewValidForSelecting(_uIDocument.ActiveGraphicalView);
            return pass;
        }
        private bool IsFrontOrBackView()
        {
            // Compares the Z component exactly, without a tolerance.
            bool t = _uIDocument.ActiveView.ViewDirection.Z == 0;
            if (t) return true;
            else return false;
        }
        public bool IsViewValidForSelecting(View view)
        {
            if (view == null) return false;
            var pass = _availableViewsForWorkModelLine.Contains(view.ViewType);
            return pass;
        }
        private bool IsElementIsModelCurve(Element element)
        {
            bool result = false;
            if (element is ModelCurve)
            {
                result = true;
            }

            return result;
        }
        /// <summary>
        /// The only view types in which model line picking is allowed.
        /// </summary>
        private IList<ViewType> _availableViewsForWorkModelLine = new List<ViewType>
        {
            ViewType.FloorPlan,
            ViewType.CeilingPlan
        };

        private UIDocument _uIDocument;

        private UV _cursorPrevious;

        private Element _elementPrevious;

        private bool _flagElementWasLastModelCurve;
    }
}
