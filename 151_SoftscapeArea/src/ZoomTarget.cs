namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS; // the view cube cases, which 161 holds
using System.Windows.Interop;
using System.Windows;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantExplicitParamsArrayCreation
sealed class ZoomTarget
{
    private readonly string _name;

    private readonly XYZ _viewDirection;

    private readonly ZoomToFitCase _type;

    private readonly XYZ _upVector;

    /// <summary>
    /// Name, directions and type are fixed here from the case; the directions may be null, and the
    /// watcher then uses the current view.
    /// </summary>
    public ZoomTarget(ZoomToFitCase c)
    {
        _type = c;
        _name = ZoomToFitCaseExtensions.GetDisplayName(c);
        _viewDirection = ZoomToFitCaseExtensions.GetViewDirection(c);
        _upVector = ZoomToFitCaseExtensions.GetUpDirection(c);
    }

    public string Name => _name;
    
    public XYZ GetViewDirection() { return _viewDirection; }
    
    public ZoomToFitCase Type => _type;

    public XYZ GetUpVector() { return _upVector; }
}
