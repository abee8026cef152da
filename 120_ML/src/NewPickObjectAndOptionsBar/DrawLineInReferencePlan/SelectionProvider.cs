/*
 * Builds a fresh set of region-drawing collaborators for each call and runs a region pick through
 * ApplicationFacade, starting from the already picked point. The picked points are returned as a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public static class SelectionProvider
    {
        /// <summary>
        /// A static flag that the border manager returns after each pick; when it is true, that
        /// manager's pick loop ends.
        /// </summary>
        public static bool ExitSelectionRegion;
        public static bool SelectionConfirmedByUser;

        public static IList<XYZ> StartDrawRegion(UIApplication uiapp, XYZ pickedRevitCoordinate)
        {
            // Replaces the shared DrawLineState, so each run starts from a new state. The same
            // instance goes to the sketch plane manager, the border manager and the facade.
            ApplicationSettings.DrawLineState = new DrawLineState();
            var directShapeCreator= new DirectShapeCreator();
            var filtersFactory= new FiltersFactory();
            var iniViewProvider = new IniViewStateProvider();
            // One InterfaceManager instance is shared by the preview creator, the sketch plane
            // manager and the facade, so its line styles and highlight settings are common to all
            // three.
            var interfaceManager = new InterfaceManager(iniViewProvider);
            var specifySurfaceRegionPreviewCreator= new SpecifySurfaceRegionPreviewCreator(directShapeCreator,
                interfaceManager);
            var sketchPlaneManager= new SketchPlaneManager(ApplicationSettings.DrawLineState, interfaceManager,directShapeCreator,filtersFactory);
            var specifySurfaceRegionBordersManager = new SpecifySurfaceRegionBordersManager(filtersFactory,specifySurfaceRegionPreviewCreator,ApplicationSettings.DrawLineState, sketchPlaneManager);
            var applicationFacade = new ApplicationFacade(specifySurfaceRegionBordersManager,directShapeCreator,
                sketchPlaneManager, ApplicationSettings.DrawLineState,interfaceManager);
            // ToList enumerates the facade's sequence once, before the method returns.
            var points = applicationFacade
                .StartDrawSelectionRegion(uiapp, pickedRevitCoordinate)
                .ToList();
            var result = points;
            return result;
        }
    }
}
