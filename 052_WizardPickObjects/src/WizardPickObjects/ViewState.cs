using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace WizardPickObjects
{
    sealed partial class ViewState
    {
        /// <summary>
        /// The fields start null and are set by other parts of this partial class.
        /// </summary>
        private Autodesk.Revit.UI.UIView uiView = null;

        private IList<XYZ> corners = null;

        private ViewOrientation3D orientation = null;

        private ViewSnapshot snapshot = null;

        private View view = null;
    }
}
