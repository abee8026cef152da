/*
 * Top-level contract with four members: Start runs against a UIApplication, Restart is chosen by a
 * RestartType value, and two members take the UIControlledApplication used at application startup
 * and shutdown. The using list names nearly every contract namespace declared in the project's
 * entities, storages, updaters and view layers, yet the signatures themselves use only
 * UIApplication, UIControlledApplication and RestartType. A maintainer changing any of these four
 * signatures must keep them in step with whatever implements this interface, since none of the
 * entities above are reachable through it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Entities.StartModeNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByArrowDirectionDefinerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByMouseProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SketchPlaneCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceMouseHookNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPointsGetterNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS.SketchCoordinationSystemDefinerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ToposolidPropertiesStorageNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeCurveSetFactoryNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeEdgeCollectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ThinLinesManager;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Entities.UpdatersNS.UpdatersEntities;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InsertCadLayersViewNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;
using UltimateTopographyEditTool.Entities.WindowLocationProviderNS;

namespace UltimateTopographyEditTool.Services.UltimateFacadeNS
{
    internal interface IRevitApplicationFacade
    {
        /// <summary>
        /// Start is the only member that takes a UIApplication, the object Revit provides to code
        /// running inside an active session.
        /// </summary>
        void Start(UIApplication uiapp);
        /// <summary>
        /// Restart gets only a RestartType and no Revit application object in its signature, so any
        /// document or UI access it needs cannot come from its parameters.
        /// </summary>
        void Restart(RestartType restartType);
        /// <summary>
        /// Takes the same UIControlledApplication type that IUpdatersManager.RegisterAll takes, the
        /// object Revit passes to an external application when it starts up.
        /// </summary>
        void ExternalAppActions(UIControlledApplication uiControlledApp);
        /// <summary>
        /// Mirrors ExternalAppActions for shutdown and takes the UIControlledApplication that Revit
        /// passes when the external application shuts down.
        /// </summary>
        void OnShutDownAppActions(UIControlledApplication uiControlledApp);
    }
}
