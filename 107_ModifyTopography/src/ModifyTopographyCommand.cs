using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Handlers.ExternalEvents;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.Handlers.FinishHandlers;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.Storages;
using ModifyTopography.UI.Windows.Primary;
using ModifyTopography.Visual;
using static ModifyTopography.Selection.SelectionFilters;

namespace ModifyTopography
{
    /// <summary>
    /// The tool's start: sets the session, takes the selected topography surface or toposolid as the
    /// terrain to edit (handed to TopoContainer and marked, with its first state, its pin and the 3D
    /// view for rays), creates each handler's external event and opens the primary window; the command
    /// is valid once the window is open on a terrain.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ModifyTopographyCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            GlobalSettings.UIapplication = commandData.Application;
            GlobalSettings.UIdocument = commandData.Application.ActiveUIDocument;
            GlobalSettings.Application = commandData.Application.Application;
            GlobalSettings.Document = GlobalSettings.UIdocument.Document;

            PluginSettings.RevitVersion = int.Parse(GlobalSettings.Application.VersionNumber);
            PluginSettings.Units = GlobalSettings.Document.GetUnits();
            PluginSettings.clOldConnector = new clOldConnector(GlobalSettings.Document);

            var terrain = GlobalSettings.UIdocument.Selection.GetElementIds().Select(GlobalSettings.Document.GetElement)
                .FirstOrDefault(new TopoElementSelectionFilter().AllowElement);
            var surface = terrain as TopographySurface;
            TopoContainer.TopographySurface = TopoContainer.OriginalTopographySurface = surface;
            if (terrain != null)
            {
                MarkStorage.SetMark(terrain);
                PluginSettings.IsPinned = terrain.Pinned;
                TopoContainer.OriginalTopographySurfaceId = surface?.Id ?? ElementId.InvalidElementId;
                TopoContainer.OriginalTopoSolidId = surface == null ? terrain.Id : ElementId.InvalidElementId;
                ModifyTopographyStatesController.InitialState = ModifyTopographyStatesController.ActiveState =
                    new ModifyTopographyState(EditMode.None, surface != null ? new TopographySurfaceMT(surface) : new ToposolidMT(terrain));
                PluginSettings.TempView3D = ViewCreator.CreateView3D(GlobalSettings.Document, new List<Element> { terrain });
            }

            ClosingCommandHandler.Instance = ExternalEvent.Create(new ClosingCommandHandler());
            StateChangeHandler.Instance = ExternalEvent.Create(new StateChangeHandler());
            DrawSelectionRegionHandler.Instance = ExternalEvent.Create(new DrawSelectionRegionHandler());
            InflationModeHandler.Instance = ExternalEvent.Create(new InflationModeHandler());
            MeshControlModeHandler.Instance = ExternalEvent.Create(new MeshControlModeHandler());
            MeshControlSelectionHandler.Instance = ExternalEvent.Create(new MeshControlSelectionHandler());
            MeshControlLoftCreationHandler.Instance = ExternalEvent.Create(new MeshControlLoftCreationHandler());
            SculpturingModeHandler.Instance = ExternalEvent.Create(new SculpturingModeHandler());
            SmoothingModeHandler.Instance = ExternalEvent.Create(new SmoothingModeHandler());
            EditSketchHandler.Instance = ExternalEvent.Create(new EditSketchHandler());
            TakeoverEditModeHandler.Instance = ExternalEvent.Create(new TakeoverEditModeHandler());
            RebuildSketchMeshHandler.Instance = ExternalEvent.Create(new RebuildSketchMeshHandler());
            FinishCommandHandler.Instance = ExternalEvent.Create(new FinishCommandHandler());
            UIHandler.Instance = ExternalEvent.Create(new UIHandler());

            OpenPrimaryWindow();
            PluginSettings.ModifyTopographyCommandIsValid = terrain?.IsValidObject == true;
            return Result.Succeeded;
        }

        // The window shows itself (modeless) from its constructor; its type is resolved only here, when
        // the window is made.
        private static void OpenPrimaryWindow() => PluginSettings.PrimaryWindow = new PrimaryWindow();
    }
}
