/*
 * Holds numbering settings in public mutable fields; the constructor sets defaults for the form
 * flag, the axis name, the override map and three flags.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.VisualBasic.CompilerServices;

namespace prjNumberArray
{
    public class clNASet
    {
        /// <summary>
        /// Declared as object, so the value's type is set by whoever assigns it.
        /// </summary>
        public object Increment;

        public string Prefix;

        public string Suffix;

        public string PreStartValue;

        public string StartValue;

        public string stringadditionalLine;

        public double additionalLine;

        public string SelectElementType;

        public string EditableParameter;

        public iCurve ic;

        public bool isShowForm;

        public string ZAxis;

        /// <summary>
        /// Maps each element id to its `OverrideGraphicSettings`; it starts empty, so callers can
        /// add entries without a null check.
        /// </summary>
        public Dictionary<ElementId, OverrideGraphicSettings> AllElemsSelectedByLine;

        public bool bEraseOverride;

        public bool isEnd;

        public bool Format;

        public clNASet()
        {
            isShowForm = true;
            // The axis name defaults to the text "Z".
            ZAxis = "Z";
            AllElemsSelectedByLine = new Dictionary<ElementId, OverrideGraphicSettings>();
            bEraseOverride = false;
            isEnd = false;
            Format = false;
        }
    }
}
