/*
 * Reads the user's highlight colors and transparency flag from a Settings.ini file in the roaming
 * Revit add-ins folder for the running Revit version. It also resolves two line graphics styles
 * and applies them to curves and to work-plane overrides in a view. Init must run first: it
 * captures the active document, loads the highlight tuple, builds the style dictionary, and passes
 * the active view plus those styles' category ids to the view-state provider. SetLineStyle and
 * SetSettingsForWorkPlane then work from the state Init stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    using View = Autodesk.Revit.DB.View;
    public class InterfaceManager
    {
        /// <summary>
        /// Init gives this provider the active view and the category ids of the resolved line
        /// styles.
        /// </summary>
        private readonly IniViewStateProvider _iniViewSettingsProvider;

        private UIDocument _uiDocument;
        private Document _document;
        private UIApplication _uiApplication;
        /// <summary>
        /// Init fills this from GetHighlightSettings; in this class only sketchPlaneColor is read,
        /// by SetSettingsForWorkPlane.
        /// </summary>
        private (Color activatedColor, Color sketchPlaneColor, bool isActivateTransparency) highlightSettings;
        /// <summary>
        /// Null until Init runs, and SetLineStyle then does nothing. Once built it holds only the
        /// Sketch and CrossLine keys, and a value can be InvalidElementId when no matching style
        /// exists.
        /// </summary>
        private Dictionary<InnerLineStyle, ElementId> innerLineStyles;

        public InterfaceManager(IniViewStateProvider iniViewStateProvider)
        {
            _iniViewSettingsProvider = iniViewStateProvider;
        }

        public void Init(UIApplication uiapp)
        {
            SetDocument(uiapp);
            highlightSettings = GetHighlightSettings(uiapp);
            // Must come before SetViews, because GetGraphicStylesForAutoLock reads this
            // dictionary.
            innerLineStyles = SetInnerLineStyles();
            _iniViewSettingsProvider.SetViews(_document, new List<View>
            {
                uiapp.ActiveUIDocument.ActiveGraphicalView,
            }, GetGraphicStylesForAutoLock());
        }

        private IList<ElementId> GetGraphicStylesForAutoLock()
        {
            // Resolves each stored style id to its GraphicsStyle and returns that style's category
            // id. Ids that resolve to no element, such as InvalidElementId, are dropped by the
            // null filter.
            var lineStyles = innerLineStyles
                .Select(x => x.Value)
                .Select(_document.GetElement)
                .Where(x=>x!=null)
                .Cast<GraphicsStyle>()
                .Select(x=>x.GraphicsStyleCategory.Id)
                .ToList();
            return lineStyles;
        }

        private Dictionary<InnerLineStyle, ElementId> SetInnerLineStyles()
        {
            var dict = new Dictionary<InnerLineStyle, ElementId>
            {
                { InnerLineStyle.Sketch, GetGraphicStyleElementId(ElementId.Parse(SettingsProvider.MediumLineStyleId)) },
                { InnerLineStyle.CrossLine, GetGraphicStyleElementId(new ElementId(BuiltInCategory.OST_CLines)) },
            };
            return dict;
        }

        public void SetLineStyle(IList<Curve> curves, InnerLineStyle innerLineStyle)
        {
            var isLineStyleSet = innerLineStyles != null;
            if (isLineStyleSet)
            {
                // Any enum value other than the two stored keys throws KeyNotFoundException here.
                var elementId = innerLineStyles[innerLineStyle];
                foreach (var curve in curves)
                {
                    // A failure on one curve is swallowed, so the remaining curves are still
                    // styled.
                    try
                    {
                        curve.SetGraphicsStyleId(elementId);
                    }
                    catch
                    {

                    }
                }
            }
        }

        public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
        {
            SetLineStyle(new List<Curve>{curve},lineStyle);
        }

        private void SetDocument(UIApplication a)
        {
            _uiDocument = a.ActiveUIDocument;
            _document = a.ActiveUIDocument.Document;
            _uiApplication = a;
        }
        private ElementId GetGraphicStyleElementId(ElementId lineElementId)
        {
            // Scans every GraphicsStyle in the document and takes the first whose category id
            // matches; with no match the result is InvalidElementId.
            var graphicsStyle = new FilteredElementCollector(_document)
                .OfClass(typeof(GraphicsStyle))
                .Cast<GraphicsStyle>()
                .FirstOrDefault(x => x.GraphicsStyleCategory.Id == lineElementId);
            var result = graphicsStyle?.Id ?? ElementId.InvalidElementId;
            return result;
        }

        public (Color activatedColor, Color sketchPlaneColor, bool isActivateTransparency) GetHighlightSettings(
            UIApplication uiApplication)
        {
            var str = string.Empty;
            var userName = System.Environment.UserName;
            Color interfaceHighlightColor = null,
                activeReferencePlaneBackgroundColor = null;
            bool? isActivateTransparency = null;
            (Color activatedColor, Color sketchPlaneColor, bool isActivateTransparency) tuple;

            // The path depends on the current user name and the Revit version number, so each user
            // and version reads its own file.
            var settingsFilePath = $@"C:\Users\{userName}\AppData\Roaming\Autodesk\Revit\Addins\{uiApplication.Application.VersionNumber}\Settings.ini";
            var isIniFileMissing = !File.Exists(settingsFilePath);
            if (isIniFileMissing)
            {
                // Without the file, the defaults are highlight color (0, 59, 186), a white
                // sketch-plane color and transparency on.
                return new(new Color(0, 59, 186), new Color(255, 255, 255), true);
            }

            using var streamReader = new StreamReader(settingsFilePath);
            // Reads line by line until all three keys have a value or the file ends. A value that
            // fails int parsing is skipped by continue, which jumps to the loop condition. If a
            // key repeats before all three are found, the last parsed value wins.
            do
            {
                str = streamReader.ReadLine();
                if (str == null) break;
                if (str.StartsWith("InterfaceHighlightColor="))
                {
                    if (!int.TryParse(str.Split('=')[1], out var integer))
                    {
                        continue;
                    }

                    interfaceHighlightColor = GetColorFromInteger(integer);
                }

                if (str.StartsWith("ActiveReferencePlaneBackgroundColor="))
                {
                    if (!int.TryParse(str.Split('=')[1], out var integer))
                    {
                        continue;
                    }

                    activeReferencePlaneBackgroundColor = GetColorFromInteger(integer);
                }

                if (str.StartsWith("IsActiveReferencePlaneTransparent="))
                {
                    if (!int.TryParse(str.Split('=')[1], out var integer))
                    {
                        continue;
                    }

                    // Only the value 1 means transparent; any other integer means opaque.
                    isActivateTransparency = integer == 1;
                }
            }

            while (interfaceHighlightColor == null || isActivateTransparency == null ||
                   activeReferencePlaneBackgroundColor == null);

            // str is non-null only when the loop ended with all three values found, so the cast of
            // the nullable flag never sees null here.
            if (str != null)
            {
                return new(interfaceHighlightColor, activeReferencePlaneBackgroundColor, (bool)isActivateTransparency);
            }

            // The file ended before all three keys were found, so each missing value falls back to
            // the same default used when the file is missing.
            var activatedColor =
                interfaceHighlightColor ?? new Color(0, 59, 186);
            var sketchPlaneColor = activeReferencePlaneBackgroundColor ??
                                   new Color(255, 255, 255);
            var isTransparent = isActivateTransparency ?? true;
            tuple = new(activatedColor, sketchPlaneColor, isTransparent);
            return tuple;
        }

        private Color GetColorFromInteger(int integerColor)
        {
            // The lowest byte is red, the next green, the next blue. For example, 12204800 gives
            // red 12204800 % 256 = 0, green 47675 % 256 = 59 and blue 186, which is the default
            // highlight color.
            var redByte = (byte)(integerColor % 256); // ---R
            var greenByte = integerColor / 256 % 256; // --G-
            var blueByte = integerColor / 65536 % 256; // -B--
            var colorFromInteger = new Color(redByte, (byte)greenByte, (byte)blueByte);
            return colorFromInteger;
        }

        public void SetSettingsForWorkPlane(ElementId workPlaneId, View view)
        {
            // Returns without change when the view does not allow graphics overrides. Otherwise
            // the element's existing overrides get full surface transparency (100) and the
            // sketch-plane color on projection lines. That color is read from the tuple Init
            // loaded.
            var isTransparencyValid = !view.AreGraphicsOverridesAllowed();
            if (isTransparencyValid)
            {
                return;
            }
            var ogs = view.GetElementOverrides(workPlaneId);
            ogs.SetSurfaceTransparency(100);
            ogs.SetProjectionLineColor(highlightSettings.sketchPlaneColor);
            view.SetElementOverrides(workPlaneId, ogs);
        }
    }
}
