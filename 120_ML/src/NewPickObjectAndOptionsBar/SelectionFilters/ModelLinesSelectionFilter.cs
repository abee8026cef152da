/*
 * Selection filter that decides from the active view alone and never inspects the element. It
 * allows picks only in floor plan or 3D views whose view direction has a non-zero Z. Each
 * AllowElement call first clears the shared ApplicationSettings.IsFrontOrBackView flag and sets it
 * again only when that Z is exactly 0, so the flag reflects the most recent call. AllowReference
 * accepts every reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ML.NewPickObjectAndOptionsBar.Handlers;
using System;
using System.Collections.Generic;

namespace ML.NewPickObjectAndOptionsBar.SelectionFilters
{
    using View = Autodesk.Revit.DB.View;
    public class ModelLinesSelectionFilter : ISelectionFilter
    {
        private UIDocument _uiDocument;
        /// <summary>
        /// View types in which picking is allowed. IsViewValidForSelecting checks against this
        /// list.
        /// </summary>
        private IList<ViewType> _validViewTypes = new List<ViewType>
        {
            ViewType.FloorPlan,
            ViewType.ThreeD
        };

        public ModelLinesSelectionFilter(UIDocument uidoc)
        {
            _uiDocument = uidoc;
        }


        /// <summary>
        /// The view-type check runs first. When the active graphical view is of any other type, the
        /// flag stays false even if the view direction is horizontal.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            //Assume that the element is selectable
            ML.NewPickObjectAndOptionsBar.Handlers.ApplicationSettings.IsFrontOrBackView = false;
            //Return false if View is not valid for selecting
            if (!ValidateElementType_is3DView())
            {
                return false;
            }

            //Check if View direction has zero Z coordinate
            if (ValidateElementType_isNonVerticalElevation())
            {
                //Flag the front or back view
                ML.NewPickObjectAndOptionsBar.Handlers.ApplicationSettings.IsFrontOrBackView = true;
                return false;
            }
            return true;
        }

        private bool ValidateElementType_isModelCurve(Element element)
        {
            var result = false;

            if (element is ModelCurve)
            {
                result = true;
            }
            return result;
        }

        private bool ValidateElementType_isTextNote(Element element)
        {
            var result = false;

            if (element is TextNote)
            {
                result = true;
            }
            return result;
        }
        private bool ValidateElementType_isRebar(Element element)
        {
            var result = false;

            if (element.Category != null)
            {
                if (element.Category.Id == new ElementId(-2000055L))
                {
                    result = true;
                }
            }
            return result;
        }
        private bool ValidateElementType_is3DView()
        {
            var result = IsViewValidForSelecting(_uiDocument.ActiveGraphicalView);
            return result;
        }
        private bool ValidateElementType_isNonVerticalElevation()
        {
            // A zero Z component means the view direction is horizontal. The comparison is exact,
            // so any tiny non-zero Z counts as not horizontal.
            if (_uiDocument.ActiveView.ViewDirection.Z == 0)
            {
                return true;
            }
            return false;
        }
        public bool IsViewValidForSelecting(View view)
        {
            // With no active graphical view, the pick is rejected.
            if (view == null) return false;
            return _validViewTypes.Contains(view.ViewType);
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
