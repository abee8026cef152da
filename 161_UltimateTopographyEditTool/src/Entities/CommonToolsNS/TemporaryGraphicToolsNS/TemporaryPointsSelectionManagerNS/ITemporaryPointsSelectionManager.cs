/*
 * Point selection set up in two stages: Register uses the UIControlledApplication, and
 * RegisterHooks uses a UIApplication. A session then runs between Start, which returns an
 * IHighlightElement list for the given settings, and Finish, with separate calls for prehighlight
 * and preview state.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS
{
    internal interface ITemporaryPointsSelectionManager
    {
        void Register(UIControlledApplication uiApplication);

        void Unregister();

        void RegisterHooks(UIApplication uiApplication);

        void UnregisterHooks();

        IList<IHighlightElement> Start(UIApplication uiApplication, TemporaryPointsSelectionSettings settings);

        void Finish();

        (IHighlightElement, IHighlightElement) GetElementsToChangePrehighlight();

        void PrepareSelection(UIApplication uiApplication, TemporaryPointsSelectionSettings settings);

        /// <summary>
        /// Takes a screen point in System.Drawing coordinates, unlike the Revit XYZ values that the
        /// other members use.
        /// </summary>
        void UpdateDirectShapesInArea(System.Drawing.Point point);

        XYZ GetFirstPointOnPlaneForMovePressedButton();

        void ResetPreviewElement();

        IHighlightElement GetPrehighlightedElement();
    }
}
