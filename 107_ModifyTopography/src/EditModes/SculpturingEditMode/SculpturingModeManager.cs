/*
 * Runs the commit step of sculpting and supplies the profile that the gain preview is built from.
 * StartSculpturingMode asks the user to pick a point on the current topography surface or
 * toposolid. A successful pick only confirms the operation: the points already stored in
 * PointsForAdding by the last preview are added to whichever container holds a valid element. A
 * cancelled or failed pick switches the mode off. CreateEtalonSpline builds the reference curve,
 * which the preview caches in EtalonSpline.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using static ModifyTopography.Selection.SelectionFilters;
using ModifyTopography.Geometry;

namespace ModifyTopography.EditModes.SculpturingEditMode
{
    static class SculpturingModeManager
    {
        public static NurbSpline EtalonSpline = null;
        /// <summary>
        /// Control points of the reference profile in the XZ plane, running from the origin up to a
        /// raised plateau.
        /// </summary>
        public static List<XYZ> EtalonCtrlPoints = new List<XYZ>()
        {
            new XYZ(0.0, 0.0, 0.0),
            new XYZ(0.983759843, 0.0, 0.0),
            new XYZ(1.311679790, 0.0, 3.279199475),
            new XYZ(3.279199475, 0.0, 3.279199475)
        };

        public static void StartSculpturingMode()
        {
            // A valid topography surface takes precedence over a toposolid, both for the selection
            // filter and for adding points.
            var element = ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true ?
                ModifyTopographyEntities.TopoContainer.TopographySurface as Element : ModifyTopographyEntities.TopoContainer.Toposolid as Element;
            XYZ point = null;

            try
            {
                GlobalSettings.UIdocument?.SetGraphicalView();
                point = GlobalSettings.UIdocument.Selection.PickObject(ObjectType.PointOnElement, new SculpturingModeSelectionFilter(element),
                    MLService.Translate("msgSelectPoint")).GlobalPoint;
            }
            catch { }

            // A cancelled pick throws; the exception is swallowed, so point stays null and the
            // mode ends.
            if(point == null)
            {
                PluginSettings.IsSculpturingModeActive = false;
            }
            else
            {
                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                {
                    // Surfaces with editable points are changed directly; other surfaces go
                    // through the non-native path.
                    if (ModifyTopographyEntities.TopoContainer.TopographySurface.ArePointsEditable)
                        TopographyFunctions.AddPoints(EditingSettings.SculpturingSettings.PointsForAdding);
                    else NonNativeTopographyFunctions.AddPoints(EditingSettings.SculpturingSettings.PointsForAdding);
                }
                else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                {
                    ToposolidFunctions.AddPoints(EditingSettings.SculpturingSettings.PointsForAdding);
                }
            }
        }

        public static Curve CreateEtalonSpline()
        {
            List<double> weights = EtalonCtrlPoints.Select(x => 1.0).ToList();
            Curve etalonSpline = NurbSpline.CreateCurve(EtalonCtrlPoints, weights);
            Transform tScale = Transform.Identity;
            // Scales every coordinate about the origin by 0.3048, with all weights 1, so the curve
            // still starts at the origin.
            tScale = tScale.ScaleBasis(0.3048);
            etalonSpline = etalonSpline.CreateTransformed(tScale);
            return etalonSpline;
        }
    }
}
