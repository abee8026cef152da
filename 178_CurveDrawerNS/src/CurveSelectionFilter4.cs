using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSelectionFilter4 : ISelectionFilter
{
    private readonly ElementFilterFactory _elementFilterFactory;
    private readonly IDirectShapeManager _directShapeManager;

    /// <summary>
    /// Only elements that pass the factory check and whose shape is a Line are pickable.
    /// </summary>
    public bool AllowElement( Element elem ) =>
        _elementFilterFactory.Filter( elem )
        && IsLine( elem );

    private bool IsLine( Element x )
    {
        var curve = _directShapeManager.GetCurve( x.Id );
        return curve is not null && curve is Line;
    }

    /// <summary>
    /// Every reference is accepted; filtering happens per element.
    /// </summary>
    public bool AllowReference( Reference refer, XYZ point ) => true;
}
