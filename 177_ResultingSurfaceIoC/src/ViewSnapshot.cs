using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ViewSnapshot : IDocumentHandler
{
    /// <summary>
    /// Fields only; the empty constructor sets none of them, so each stays null until assigned
    /// elsewhere.
    /// </summary>
    private UIView uiView;
    private IList<XYZ> viewCorners;
    private ViewOrientation3D orientation;
    private ViewState state;
    private View view;

    public ViewSnapshot()
    {
    }
}
