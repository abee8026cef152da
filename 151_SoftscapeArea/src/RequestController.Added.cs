namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

/// <summary>
/// The controller's half that no part holds, written from its calls: the window's subscriptions to
/// the controller's events (RequestHandler), the host a planting group gets (CreateGroupsFromSelection),
/// and the small steps its loops, scene and lists are walked with.
/// </summary>
internal sealed partial class RequestController
{
    internal void SubscribeOnBlockDrawingModeToFormEvent(Action handler) => DrawStarted += handler;
    internal void UnsubscribeOnBlockDrawingModeToFormEvent(Action handler) => DrawStarted -= handler;
    internal void SubscribeOnUnblockDrawingModeToFormEvent(Action handler) => DrawFinished += handler;
    internal void UnsubscribeOnUnblockDrawingModeToFormEvent(Action handler) => DrawFinished -= handler;

    // Editing an area's outline is the window's sketch mode; picking an area to edit leaves it.
    internal void SubscribeOnStartSketchModeToFormEvent(Action handler) => EditStarted += handler;
    internal void UnsubscribeOnStartSketchModeToFormEvent(Action handler) => EditStarted -= handler;
    internal void SubscribeOnUnblockSketchModeToFormEvent(Action handler) => PickStarted += handler;
    internal void UnsubscribeOnUnblockSketchModeToFormEvent(Action handler) => PickStarted -= handler;

    // Adding vertices is the intersection editor.
    internal void SubscribeOnBlockForEditVerticesModeToFormEvent(Action handler) => IntersectionEditStarted += handler;
    internal void UnsubscribeOnBlockForEditVerticesModeToFormEvent(Action handler) => IntersectionEditStarted -= handler;
    internal void SubscribeOnUnblockForEditVerticesModeToFormEvent(Action handler) => IntersectionEditFinished += handler;
    internal void UnsubscribeOnUnblockForEditVerticesModeToFormEvent(Action handler) => IntersectionEditFinished -= handler;

    // The planting manager (a child window) disables the window while it is open.
    internal void SubscribeOnRequestDisableFormFromChildToFormEvent(Action handler) => PlantingStarted += handler;
    internal void UnsubscribeOnRequestDisableFormFromChildToFormEvent(Action handler) => PlantingStarted -= handler;
    internal void SubscribeOnRequestEnableFormFromChildToFormEvent(Action handler) => PlantingFinished += handler;
    internal void UnsubscribeOnRequestEnableFormFromChildToFormEvent(Action handler) => PlantingFinished -= handler;

    // Picking a floor's boundary places the areas on that host.
    internal void SubscribeOnPlaceOnHostStartedToFormEvent(Action handler) => BoundaryPickStarted += handler;
    internal void UnsubscribeOnPlaceOnHostStartedToFormEvent(Action handler) => BoundaryPickStarted -= handler;
    internal void SubscribeOnPlaceOnHostFinishedToFormEvent(Action handler) => BoundaryPickFinished += handler;
    internal void UnsubscribeOnPlaceOnHostFinishedToFormEvent(Action handler) => BoundaryPickFinished -= handler;

    /// <summary>
    /// The host of one planting group: the group's source floor reshaped to the offset outlines when
    /// there is one, else a new floor (or toposolid) of the group's type; its planting parameters are
    /// set from the planted area, and it is shaped to the surfaces it overlaps, whose unique ids and
    /// elements are returned with it.
    /// </summary>
    private (HostObject, List<string>, List<Element>) CreateHostElement(Document doc, Level level, List<CurveLoop> curveLoops, EnvPlantingSettings settings, double area, LoopNode firstBoundary, ElementId insertId)
    {
        HostObject host = insertId == ElementId.InvalidElementId ? null : doc.GetElement(insertId) as HostObject;
        if (host == null || !PlantingGroupBuilder.ReshapeHostSketch(doc, host, curveLoops))
        {
            host = PlantingGroupBuilder.CreateHostObject(doc, level, curveLoops, settings, 0d);
        }
        if (host == null)
        {
            return (null, null, null);
        }

        using (Transaction transaction = new Transaction(doc, AppConfig.GetDisplayName()))
        {
            transaction.Start();
            PlantingGroupBuilder.UpdatePlantingParameters(doc, host, area, settings.GetPlantingGroup());
            transaction.Commit();
        }
        List<string> references = PlantingGroupBuilder.GetPlantingMeshTexts(doc, host, settings.GetPlantingGroup());
        return (host, references, references.Select(doc.GetElement).Where(element => element != null).ToList());
    }

    /// <summary>
    /// A loop and its openings copied, so an edit recorded as a new history entry leaves the entry
    /// before it as it was.
    /// </summary>
    private static LoopNode CopyLoop(LoopNode node)
    {
        LoopNode copy = new LoopNode(node);
        copy.SetElements(node.GetElements().ToList());
        copy.SetChildren2(node.GetChildren().Select(CopyLoop).ToList());
        return copy;
    }

    private sealed partial class CachedDelegates
    {
        public LoopNode SelectForPropertyChange(LoopNode node) => CopyLoop(node);
        public LoopNode SelectForEdit(LoopNode node) => CopyLoop(node);
        public LoopNode SelectForAdd(LoopNode node) => CopyLoop(node);
        public LoopNode SelectForDelete(LoopNode node) => CopyLoop(node);
        public LoopNode SelectForSplit(LoopNode node) => CopyLoop(node);
        public LoopNode SelectForJoin(LoopNode node) => CopyLoop(node);

        // The smallest outline first: the closest enclosing loop is the parent.
        public double LoopMeasure(LoopNode node) => CurveLoopGeometry.GetLoopArea(node.GetOutline());
        public double LoopMeasureForDelete(LoopNode node) => CurveLoopGeometry.GetLoopArea(node.GetOutline());

        public ElementId EdgeKey(KeyValuePair<ElementId, PickResult> edge) => edge.Key;
        public PickResult EdgeValue(KeyValuePair<ElementId, PickResult> edge) => edge.Value;
        public ElementId SelectedEdgeKey(KeyValuePair<ElementId, PickResult> edge) => edge.Key;
        public ElementId EdgeKeyForGuid(KeyValuePair<ElementId, PickResult> edge) => edge.Key;
        public ElementId MarkerKey(KeyValuePair<ElementId, ConnectorData> marker) => marker.Key;
        public ConnectorData MarkerValue(KeyValuePair<ElementId, ConnectorData> marker) => marker.Value;
        public ElementId MarkerKeyForGuid(KeyValuePair<ElementId, ConnectorData> marker) => marker.Key;

        // ShowMarkers keys each curve end: its loop, the curve's index (version) and the end (index):
        // the curve coming in ends at the marker (1), the one going out starts there (0).
        public Guid SketchKeyGuid(SketchKey key) => key.GetIdentifier();
        public bool IsIncomingKey(SketchKey key) => key.GetIndex() == 1;
        public bool IsOutgoingKey(SketchKey key) => key.GetIndex() == 0;

        public Guid GroupIdOf(LoopNode node) => node.GetIdentity();
        public bool HasSourceElements(LoopNode node) => node.GetElements() != null && node.GetElements().Any();
        public bool HasSourceElementsForHost(LoopNode node) => node.GetElements() != null && node.GetElements().Any();

        public ElementId HostIdOf(HostObjectSelection selection) => selection.GetHostObject().Id;
        public List<Element> ElementsOf(HostObjectSelection selection) => selection.GetElements();
        public ElementId ElementKey(Element element) => element.Id;
        public Element FirstOfGroup(IGrouping<ElementId, Element> group) => group.First();
        public GroupNameLogicType LogicTypeOf(HostObjectSelection selection) => selection.GetPlantingSettings().GetPlantingGroup().AlignWithOption.RealName;
    }

    private sealed partial class GuidCollector
    {
        public void CollectGuids(LoopNode node)
        {
            if (node == null)
                return;
            guidSet.Add(node.GetToken());
            node.GetChildren().ForEach(collectAction);
        }
    }

    private sealed partial class NodeCollector
    {
        public void CollectNode(LoopNode node)
        {
            nodes.Add(node);
            node.GetChildren().ForEach(collectAction);
        }
    }

    private sealed partial class ChangeContext
    {
        public void FilterBySource(LoopNode node)
        {
            filterAction(node, remaining);
        }

        /// <summary>
        /// Keeps a loop unless it was built from the re-picked element.
        /// </summary>
        public void FilterBySource(LoopNode node, List<LoopNode> kept)
        {
            if (node.SourceElement != null && node.SourceElement == sourceId)
                return;
            kept.Add(node);
        }
    }

    private sealed partial class ViewModelContext
    {
        /// <summary>
        /// The window's planting group, boundary style and gap become the loop's settings.
        /// </summary>
        public void ApplyToLoop(LoopNode loop)
        {
            EnvPlantingSettings snapshot = viewModel.CaptureSnapshot();
            loop.GetPlane().SetPlantingGroup(snapshot.GetPlantingGroup());
            loop.GetPlane().SetBoundaryStyle(snapshot.GetBoundaryStyle());
            loop.GetPlane().SetBoundaryGap(snapshot.GetBoundaryGap());
        }
    }

    private sealed partial class DeleteContext
    {
        /// <summary>
        /// A merged area as a filled region of the active view (its openings are the region's holes),
        /// then the areas inside it.
        /// </summary>
        public void DrawPrimaryNode(LoopNode node)
        {
            Autodesk.Revit.DB.View view = document.ActiveView;
            List<LoopNode> openings = node.GetChildren().Where(child => child.IsClip()).ToList();
            if (ViewSetup.RegionTypeId != ElementId.InvalidElementId)
            {
                List<CurveLoop> boundaries = new List<CurveLoop> { node.GetOutline() };
                boundaries.AddRange(openings.Select(opening => opening.GetOutline()));
                ElementId regionId = FilledRegion.Create(document, ViewSetup.RegionTypeId, view.Id, boundaries).Id;
                loopElementIds.Add(regionId);
                createdRegions.Add((node, regionId));
            }
            foreach (LoopNode child in node.GetChildren())
            {
                (child.IsClip() ? child.GetChildren() : new List<LoopNode> { child }).ForEach(drawNodeAction);
            }
        }

        public void DrawNode(LoopNode node)
        {
            DrawPrimaryNode(node);
        }

        /// <summary>
        /// Each curve of a loop (and of its openings) as a shape the user picks to edit: the edge
        /// remembers its loop and the curve's index in the outline.
        /// </summary>
        public void DrawEdges(LoopNode node)
        {
            DirectShapeBuilder builder = new DirectShapeBuilder();
            builder.SetDocument(document);
            List<Curve> curves = node.GetOutline().ToList();
            for (int index = 0; index < curves.Count; index++)
            {
                ElementId edgeId = builder.CreateCurveShape(curves[index]);
                PickResult edge = new PickResult();
                edge.SetIdentifier(node.GetToken());
                edge.SetBoundaryCurve(curves[index]);
                edge.SetIndex(index);
                edgeElementIds.Add(edgeId);
                edgesByElement[edgeId] = edge;
                edgeLoopIds[edgeId] = node.GetToken();
            }
            node.GetChildren().ForEach(drawEdgesAction);
        }
    }
}
