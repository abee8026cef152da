using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class DirectShapeUpdater : IShapeUpdater
{
    private UIDocument _uidoc;
    private static Document _document;
    private UIApplication _uiapp;
    /// <summary>
    /// The bool is kept together with the original color so that both can be restored later.
    /// </summary>
    private (Color, bool) _originalColor;
    private IList<View> _views;
    private ElementId _shapeId;
}
