/*
 * Holds drawing options as settable properties. By default all flags are off except
 * DrawDirectShapeLines, and no custom family symbol, centring point or after-selection callback is
 * set.
 */
using Autodesk.Revit.DB;
using System;

namespace VelveRa.Data
{
    public class DrawerOptions
    {
        public bool IsSignleLineMode { get; set; } = false;
        public bool DrawEndPoints { get; set; } = false;
        public bool ShowPreviewPoint { get; set; } = false;
        public FamilySymbol CustomFamilySymbol { get; set; } = null;
        public bool ProjectByView { get; set; } = false;
        public bool DrawDirectShapeLines { get; set; } = true;
        public XYZ CenteringViewPoint { get; set; } = null;
        public Func<object, Document, object> ActionAfterSelectPoint { get; set; }
    }
}
