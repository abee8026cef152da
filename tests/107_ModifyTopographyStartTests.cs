using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ModifyTopography;
using ModifyTopography.Builders;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Entities.ModifyTopographyEntities;
using ModifyTopography.Common.Entities.StateController;
using ModifyTopography.Common.Settings;
using ModifyTopography.EditModes.MeshControlEditMode;
using ModifyTopography.Handlers.ExternalEvents;
using ModifyTopography.Handlers.ExternalEvents.ApplicationHandlers;
using ModifyTopography.Handlers.ExternalEvents.EditModeHandlers;
using ModifyTopography.Handlers.FinishHandlers;
using ModifyTopography.Selection;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.Storages;
using ModifyTopography.UI.Controls.EditModeButtons;
using ModifyTopography.UI.Controls.UndoRedoControls;
using ModifyTopography.UI.Windows.Primary;
using Xunit;

// The topography modifier's start (ModifyTopographyCommand, written from what the tool reads): on a stand-in document
// with a topography surface selected; its window is WPF, whose markup the stand-in does not load, so the start ends in the
// window's making, where its first edit panel sets a control that was never made.
[Collection("Host idle events and cut/fill")] // ExternalEvent.ExecutePending runs every raised event; the tool's settings are static
public class ModifyTopographyStartTests
{
    private static (UIApplication, TopographySurface) Start()
    {
        var doc = new Document { Title = "Site" };
        doc.AddElement(new ViewFamilyType { ViewFamily = ViewFamily.ThreeDimensional });
        var points = new List<XYZ>();
        for (int x = 0; x <= 20; x += 5)
            for (int y = 0; y <= 20; y += 5)
                points.Add(new XYZ(x, y, x == 10 && y == 10 ? 6 : 0));
        // The host triangulates the points; the stand-in takes the triangles: two to a cell of the 5 ft grid.
        var facets = new List<PolymeshFacet>();
        for (int i = 0; i < 20; i++)
            if (i % 5 != 4)
            {
                facets.Add(new PolymeshFacet(i, i + 5, i + 6));
                facets.Add(new PolymeshFacet(i, i + 6, i + 1));
            }
        var surface = TopographySurface.Create(doc, points, facets);
        surface.Pinned = true;
        var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
        uiapp.ActiveUIDocument.Selection.SetElementIds(new List<ElementId> { surface.Id });
        var message = string.Empty;
        Assert.Throws<NullReferenceException>(() => new ModifyTopographyCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        return (uiapp, surface);
    }

    // The tool keeps its terrain and states in static fields: the other tests find the terrain by its mark.
    private static void End()
    {
        TopoContainer.TopographySurface = null;
        ModifyTopographyStatesController.InitialState = ModifyTopographyStatesController.ActiveState = null;
        ModifyTopographyStatesController.UndoStates.Clear();
        PluginSettings.PrimaryWindow = null;
        PluginSettings.ModifyTopographyCommandIsValid = false;
        GlobalSettings.Reset();
    }

    [Fact]
    public void Start_SetsTheSessionTheTerrainAndEveryHandlersEvent_BeforeTheWindow()
    {
        PluginSettings.ModifyTopographyCommandIsValid = false;
        var (uiapp, surface) = Start();
        try
        {
            Assert.Same(uiapp, GlobalSettings.UIapplication);
            Assert.Same(uiapp.ActiveUIDocument, GlobalSettings.UIdocument);
            Assert.Same(uiapp.Application, GlobalSettings.Application);
            Assert.Same(surface.Document, GlobalSettings.Document);
            Assert.Equal(2025, PluginSettings.RevitVersion);
            Assert.Same(surface.Document.GetUnits(), PluginSettings.Units);
            Assert.NotNull(PluginSettings.clOldConnector);
            Assert.True(PluginSettings.IsPinned);
            Assert.Same(surface, TopoContainer.TopographySurface);
            Assert.Same(surface, TopoContainer.OriginalTopographySurface);
            Assert.Equal(new[] { surface.Id }, new FilteredElementCollector(surface.Document).WherePasses(MarkStorage.StorageFilter).Select(e => e.Id));
            Assert.Same(ModifyTopographyStatesController.InitialState, ModifyTopographyStatesController.ActiveState);
            Assert.True(ModifyTopographyStatesController.IsActiveState());
            Assert.True(PluginSettings.TempView3D.IsValidObject);
            Assert.All(new[]
            {
                ClosingCommandHandler.Instance, StateChangeHandler.Instance, DrawSelectionRegionHandler.Instance, InflationModeHandler.Instance,
                MeshControlModeHandler.Instance, MeshControlSelectionHandler.Instance, MeshControlLoftCreationHandler.Instance, SculpturingModeHandler.Instance,
                SmoothingModeHandler.Instance, EditSketchHandler.Instance, TakeoverEditModeHandler.Instance, RebuildSketchMeshHandler.Instance,
                FinishCommandHandler.Instance, UIHandler.Instance
            }, Assert.NotNull);
            Assert.Null(PluginSettings.PrimaryWindow);
            Assert.False(PluginSettings.ModifyTopographyCommandIsValid);
        }
        finally
        {
            End();
        }
    }

    [Fact]
    public void Finish_ThroughTheStartsHandler_PutsTheActiveStatesTerrainInPlaceOfTheSelectedOne_PinnedAsItWas()
    {
        var (uiapp, surface) = Start();
        var doc = surface.Document;
        var view = PluginSettings.TempView3D;
        // An edit mode's result (the spike flattened) is the active state (its undo menu is WPF); the window's OK asks
        // for the finish.
        var flat = TopographySurface.Create(new Document(), surface.GetPoints().Select(p => new XYZ(p.X, p.Y, 0)).ToList());
        ModifyTopographyStatesController.ActiveState = new ModifyTopographyState(EditMode.Smoothing, new TopographySurfaceMT(flat));
        PluginSettings.SuccessfulCompletionCommand = true;
        // The host's Modify tab under the id this tool names (the finish stops watching it).
        var modifyTab = new RibbonTab { Id = SelectionHunterTab.ModifyTabName, Name = "Modify", Title = "Modify" };
        ComponentManager.Ribbon.Tabs.Add(modifyTab);
        try
        {
            FinishCommandHandler.Instance.Raise();
            ExternalEvent.ExecutePending(uiapp);

            var terrain = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(TopographySurface)).Cast<TopographySurface>());
            Assert.False(surface.IsValidObject);
            Assert.True(terrain.Pinned);
            Assert.Equal(25, terrain.GetPoints().Count);
            Assert.All(terrain.GetPoints(), p => Assert.Equal(0, p.Z));
            Assert.False(view.IsValidObject);
            Assert.Null(GlobalSettings.Document);
        }
        finally
        {
            PluginSettings.SuccessfulCompletionCommand = false;
            ComponentManager.Ribbon.Tabs.Remove(modifyTab);
            End();
        }
    }

    [Fact]
    public void Smoothing_ThroughTheStartsHandler_PutsTheGridsVerticesOnTheTerrainsProfilesInPlaceOfItsInteriorPoints()
    {
        var (uiapp, surface) = Start();
        var boundary = surface.GetPoints().Where(p => p.X % 20 == 0 || p.Y % 20 == 0).ToList();
        // The window, open on the terrain, with the controls the edit modes set (its markup is not loaded here), shows
        // the grid: 10 ft cells of a square laid about the terrain's middle, kept over its plan.
        var window = (PrimaryWindow)FormatterServices.GetUninitializedObject(typeof(PrimaryWindow));
        window.stackPanelApplyChanges = new StackPanel();
        window.stackPanelEditModePanel = new StackPanel();
        window.btnEditRegion = new Button();
        window.smoothingModeButton = new SmoothingModeButton { btnCommand = new Button() };
        window.inflationModeButton = new InflationModeButton { btnCommand = new Button() };
        window.meshControlModeButton = new MeshControlModeButton { btnCommand = new Button() };
        window.sculpturingModeButton = new SculpturingModeButton { btnCommand = new Button() };
        window.undoRedoControl = new UndoRedo { undoControl = new UndoRedoControl.SplitButton(), redoControl = new UndoRedoControl.SplitButton() };
        PluginSettings.PrimaryWindow = window;
        PluginSettings.ModifyTopographyCommandIsValid = true;
        EditingSettings.GridSettings.GridSize = 10;
        GridBuilder.CreateGrid(false);
        var grid = EditingSettings.GridSettings.GridVertices.ToList();
        var modifyTab = new RibbonTab { Id = SelectionHunterTab.ModifyTabName, Name = "Modify", Title = "Modify" };
        ComponentManager.Ribbon.Tabs.Add(modifyTab);
        try
        {
            SmoothingModeHandler.Instance.Raise();
            ExternalEvent.ExecutePending(uiapp);

            // The outline stays; the spike and the other interior points give way to the grid's vertices over the
            // terrain, each at the height of the terrain's profile along its grid line (on the spike's slope there).
            var points = surface.GetPoints();
            Assert.Equal(boundary.Count + grid.Count, points.Count);
            Assert.All(boundary, b => Assert.Contains(b, points));
            Assert.Equal(4, grid.Count);
            Assert.All(grid, v => Assert.Contains(points, p => p.X == v.X && p.Y == v.Y
                && Math.Abs(p.Z - (v.X < 10 && v.Y < 10 ? 6 * (v.X - 5) / 5 : 0)) < 0.01));
            Assert.Equal(EditMode.Smoothing, Assert.Single(ModifyTopographyStatesController.UndoStates).EditMode);
        }
        finally
        {
            UIHandler.Instance.Dispose(); // the window's refresh that the smoothing asks for
            ComponentManager.Ribbon.Tabs.Remove(modifyTab);
            End();
        }
    }
}
