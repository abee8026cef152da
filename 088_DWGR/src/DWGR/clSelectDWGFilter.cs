/*
 * Revit selection filter that lets the user pick only elements whose exact runtime type is
 * ImportInstance. AllowReference resolves the reference through the document given to the
 * constructor and applies the same type test.
 */
#region Using directives

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
#endregion

namespace DWGR
{
    public class clSelectDWGFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        private Autodesk.Revit.DB.Document _Doc;

        public clSelectDWGFilter(Autodesk.Revit.DB.Document Docum)
        {
            _Doc = null;
            _Doc = Docum;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            bool _result;
            // Exact type equality, so subclasses of ImportInstance are rejected.
            if ((element.GetType() == typeof(Autodesk.Revit.DB.ImportInstance)))
            {
                _result = true;
            }
            else
            {

                _result = false;
            }
            return _result;
        }

        public bool AllowReference(Autodesk.Revit.DB.Reference refer, Autodesk.Revit.DB.XYZ point)
        {
            bool _result;
            // Looks the element up in the constructor's document, so the filter must be built with
            // the document being selected in.
            Autodesk.Revit.DB.Element _element = _Doc.GetElement(refer.ElementId);

            if ((_element.GetType() == typeof(Autodesk.Revit.DB.ImportInstance)))
            {
                _result = true;
            }
            else
            {
                _result = false;
            }
            return _result;
        }
    }

}
