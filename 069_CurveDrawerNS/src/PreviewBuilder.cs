/*
 * Renders previews from a dictionary that holds one set of presentation settings per colour
 * scheme. It also keeps a tuple of three colours and a flag, the document, a tolerance, the UI
 * document and a list of views. Each PresentationSettings object starts with an invalid graphics
 * style id, and its constructor then applies the style that matches its scheme.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

internal sealed partial class PreviewBuilder : IPreviewRenderer
{
   private UIApplication _uiApplication;
   private (Color, Color, Color, bool) _colors;
   private Dictionary<ColorScheme, PresentationSettings> _settings;
   private Document _document;
   private double _tolerance;
   private UIDocument _uiDocument;
   private IList<View> _views;

   private sealed partial class PresentationSettings
   {
      private readonly Document _document;
      private ElementId _graphicsStyleId;
      private System.Windows.Media.Color _color;
      private double _transparency;

      public PresentationSettings( Document document, ColorScheme scheme )
      {
         _document = document;
         // Set before the switch, so the id has a defined value even if the applied style does not
         // change it.
         _graphicsStyleId = ElementId.InvalidElementId;

         // Each listed scheme applies its style and returns. Any other value throws
         // ArgumentOutOfRangeException, so a new ColorScheme member also needs a case here.
         switch (scheme)
         {
            case ColorScheme.Preview:
               ApplyPreviewStyle();
               return;
            case ColorScheme.Dimension:
               ApplyDimensionStyle();
               return;
            case ColorScheme.AdditionalGeometry:
               ApplyAdditionalGeometryStyle();
               return;
            case ColorScheme.BackgroundLine:
               ApplyBackgroundLineStyle();
               return;
            case ColorScheme.BlackLine:
               ApplyBlackLineStyle();
               return;
            default:
               throw new ArgumentOutOfRangeException(ResourceLookup.GetString(-1351950217), scheme, null);
         }
      }
   }
}
