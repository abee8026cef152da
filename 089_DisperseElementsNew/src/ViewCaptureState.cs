/*
 * Holds a view, its UI view, corner points, a 3D orientation and a cm field, with a nested holder
 * for a UI document; the constructors shown set nothing.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class ViewCaptureState
{
    private UIView uiView;
    private IList<XYZ> viewCorners;
    private ViewOrientation3D viewOrientation;
    private cm cachedState;
    private View view;

    public ViewCaptureState()
    {
    }

    private sealed class UiDocumentHolder
    {
        public UIDocument UiDocument;

        public UiDocumentHolder()
        {
        }
    }
}
