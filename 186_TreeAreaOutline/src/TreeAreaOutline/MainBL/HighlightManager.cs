/*
 * Records which picked elements are shown as selected and draws that selection with view graphic
 * overrides. An ordinary element gets the selection color and a solid fill as overrides in the
 * active view. An assembly instance instead gets a new DirectShape box around its bounding box,
 * made 90% transparent in each open view that allows overrides, and the box's id is kept on the
 * entry. Removing a highlight resets overrides in all open views and deletes the box. These calls
 * edit the document, so they need an open Revit transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TreeAreaOutline.Common;
using TreeAreaOutline.Entities;
using TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.PlantingRegionWPF;
using TreeAreaOutline.Settings;

namespace TreeAreaOutline.MainBL
{
    public class HighlightManager
    {
        private readonly List<PickedElement> _poolOfPickedElements;
        private readonly ViewDataModel _viewModelManager;
        /// <summary>
        /// Entries currently highlighted by this manager. EnvRemove returns a list that is assigned
        /// back here, so the reference changes over time.
        /// </summary>
        private List<PickedElement> _selectedPickedElements;

        public HighlightManager(ViewDataModel viewModelManager)
        {
            _poolOfPickedElements = viewModelManager.PoolOfPickedElements;
            _viewModelManager = viewModelManager;
            Init();
        }

        public void ProcessHighlightingPoints(IList<PickedElement> elements, HighlightAction highlightAction)
        {
            // Any highlightAction value outside these four cases does nothing.
            switch (highlightAction)
            {
                case HighlightAction.Invert:
                    InvertElementsToHighLight(elements);
                    break;
                case HighlightAction.AddToHighlighted:
                    AddElementsToHighLight(elements);
                    break;
                case HighlightAction.Unhighlight:
                    RemoveElementsFromHighLight(elements);
                    break;
                case HighlightAction.HighlightNew:
                    HighlightNewElements(elements);
                    break;
            }
        }

        private void InvertElementsToHighLight(IList<PickedElement> elements)
        {
            foreach (var curEl in elements)
            {
                // Entries with no Element are skipped by Invert only; the other actions do not
                // check for this.
                if (curEl.Element is null)
                {
                    continue;
                }


                // Works as a toggle. An entry that is already selected and highlighted is
                // unhighlighted and dropped. One that is selected but not highlighted is left
                // alone. A new one goes through the single-element add, so the assembly rules
                // apply.
                var equalEl = _selectedPickedElements.EnvContainsPickedElement(curEl);
                if (equalEl is not null)
                {
                    if (equalEl.IsHighlighted)
                    {
                        InvertElementsToHighLight(equalEl);
                    }
                }
                else
                {
                    AddElementsToHighLight(curEl);
                }
            }
        }

        private void InvertElementsToHighLight(PickedElement element)
        {
            // Overrides are cleared first, while the entry still carries its DirectShapeId; only
            // then is the matching entry removed from the selection.
            RemoveElementsFromHighLight(element);

            var lEqualElement = _selectedPickedElements.EnvContainsPickedElement(element);
            if (lEqualElement is not null)
            {
                _selectedPickedElements = _selectedPickedElements.EnvRemove(lEqualElement);
            }
        }

        private void AddElementsToHighLight(PickedElement element)
        {
            var isParentAssemblyInsideList = false;
            // An assembly and its members are kept apart. Selecting an assembly unhighlights and
            // drops every entry that EnvElementOfThisAssemblyAlreadyInList returns. A non-assembly
            // element is skipped entirely when EnvAssemblyOfThisElementAlreadyInList returns true.
            if (element.Element is AssemblyInstance)
            {
                var elements = _selectedPickedElements.EnvElementOfThisAssemblyAlreadyInList(element);
                if (CollectionChecks.HasItems(elements))
                {
                    foreach (var selectedPickedElement in elements)
                    {
                        RemoveElementsFromHighLight(selectedPickedElement);
                        _selectedPickedElements = _selectedPickedElements.EnvRemove(selectedPickedElement);
                    }
                }
            }
            else
            {
                isParentAssemblyInsideList = _selectedPickedElements.EnvAssemblyOfThisElementAlreadyInList(element);
            }

            if (!isParentAssemblyInsideList)
            {
                // The highlight is drawn before the entry is added. This overload does not check
                // whether the element is already listed; the list overload does.
                HighlightNewElements(element);
                _selectedPickedElements.Add(element);
            }
        }

        public void Init()
        {
            // Discards the record without touching any overrides already applied in views.
            _selectedPickedElements = new List<PickedElement>();
        }

        /// <summary>
        /// Highlight elements that are not selected yet
        /// </summary>
        /// <param name="elements"></param>
        private void AddElementsToHighLight(IList<PickedElement> elements)
        {
            foreach (var el in elements)
            {
                // Entries that are already selected are skipped, so a selected assembly does not
                // get a second DirectShape box here.
                var equalEl = _selectedPickedElements.EnvContainsPickedElement(el);
                if (equalEl is not null)
                {
                    continue;
                }

                AddElementsToHighLight(el);
            }
        }

        /// <summary>
        /// Unhighlight selected elements that are in the list
        /// </summary>
        /// <param name="elements"></param>
        private void RemoveElementsFromHighLight(IList<PickedElement> elements)
        {
            foreach (var lEl in elements)
            {
                var lEqualEl = _selectedPickedElements.EnvContainsPickedElement(lEl);
                if (lEqualEl is null)
                {
                    continue;
                }

                // The stored entry is unhighlighted, not the incoming one, because only the stored
                // entry holds the DirectShapeId of a drawn assembly box.
                RemoveElementsFromHighLight(lEqualEl);

                _selectedPickedElements = _selectedPickedElements.EnvRemove(lEqualEl);
            }
        }

        /// <summary>
        /// Highlight new elements and unhighlight old ones
        /// </summary>
        /// <param name="elements"></param>
        private void HighlightNewElements(IList<PickedElement> elements)
        {
            // Old highlights are cleared while the old list is still in place; the list is then
            // replaced and rebuilt.
            Unhighlight();

            _selectedPickedElements = new List<PickedElement>();

            foreach (var element in elements)
            {
                AddElementsToHighLight(element);
            }
        }

        public void ProcessHighlightingElements(IList<PickedElement> elements, HighlightAction highlightAction)
        {
            // Takes the same path as ProcessHighlightingPoints; both accept any PickedElement
            // list.
            ProcessHighlightingPoints(elements, highlightAction);
        }

        private IList<XYZ> GetAllPoints(IList<Element> elements)
        {
            return elements.Select(q => this.GetPoint(q))
                           .Where(p => p is not null)
                           .ToList();
        }

        private XYZ GetPoint(Element element)
        {
            var lGeometryElement = element.get_Geometry(new Options());
            var point = (lGeometryElement.FirstOrDefault(q => q is Point) as Point)?.Coord;
            return point;
        }

        public int GetNumberOfSelectedElements()
        {
            var result = _selectedPickedElements.Count;
            return result;
        }

        public List<PickedElement> GetSelectedElements()
        {
            // Returns the live list. Later removals or resets assign a new list, so a held
            // reference can stop reflecting the selection.
            return _selectedPickedElements;
        }

        public IList<PickedElement> GetHighlightedPoints()
        {
            // A copy that is not affected by later changes to the selection.
            var resultList = _selectedPickedElements.ToList();
            return resultList;
        }

        public void HighlightAllRegions(Document doc)
        {
            // Only FilledRegions in the active view that carry an entity of the
            // FilledRegionStorage schema pass both filters.
            var extensibleStorageFilter = new ExtensibleStorageFilter(StorageUtils.FilledRegionStorage.GetStorageGuid());
            var classFilter = new ElementClassFilter(typeof(FilledRegion));
            var filter = new LogicalAndFilter(classFilter, extensibleStorageFilter);

            var allRegions = new FilteredElementCollector(doc, doc.ActiveView.Id)
                            .WherePasses(filter)
                            .ToList();

            // With no matching regions, the current highlights and the list are left untouched.
            if (CollectionChecks.HasItems(allRegions))
            {
                // Add all elements to list
                var selectedElements = allRegions.Where(q => q is FilledRegion)
                                                 .Select(q => new PickedElement(q))
                                                 .ToList();

                Unhighlight();
                _selectedPickedElements = new();
                // Add new elements
                foreach (var pickedElement in selectedElements)
                {
                    AddElementsToHighLight(pickedElement);
                }
            }
        }

        /// <summary>
        /// Highlights elements. Changes current selection!
        /// </summary>
        /// <param name="elements"></param>
        public void SetHighlightedElements(List<PickedElement> elements)
        {
            // Passing an empty list clears every highlight and empties the selection.
            Unhighlight();

            _selectedPickedElements = new List<PickedElement>();

            foreach (var element in elements)
            {
                AddElementsToHighLight(element);
            }
        }

        /// <summary>
        /// Unhighlight elements in _selectedPickedElements
        /// </summary>
        private void Unhighlight()
        {
            // Only clears overrides and boxes; callers replace the list afterwards.
            foreach (var lEl in _selectedPickedElements)
            {
                RemoveElementsFromHighLight(lEl);
            }
        }

        private void Highlight(Element elem)
        {
            var lDocument = GlobalSettings.Doc;
            var lView = lDocument.ActiveView;
            
            // Only the active view is changed here, and it is skipped if it refuses overrides.
            // Unhighlight(Element), by contrast, resets every open view.
            var allow = lView.AreGraphicsOverridesAllowed();
            if (allow)
            {
                // Starts from the element's existing overrides, so unrelated settings survive
                // while colors and patterns are replaced.
                var settings = lView.GetElementOverrides(elem.Id);
                SetSelectionSettings(settings);
                settings.SetHalftone(false);
                lView.SetElementOverrides(elem.Id, settings);
            }
        }

        private void HighlightNewElements(PickedElement element)
        {
            // A deleted or invalid element gets no highlight, and its IsHighlighted flag keeps its
            // previous value.
            if (!IsElementExistsInDocument(element.Element)) return;

            if (element.Element is AssemblyInstance)
            {
                // The returned id is InvalidElementId when the box could not be built. GetElement
                // then finds nothing at removal time, so nothing is deleted.
                element.DirectShapeId = DrawBoundingBoxForElement(GlobalSettings.Doc, element.Element);
            }
            else
            {
                Highlight(element.Element);
            }

            element.IsHighlighted = true;
        }

        private void RemoveElementsFromHighLight(PickedElement element)
        {
            // The flag is cleared first, even when the element no longer exists in the document.
            element.IsHighlighted = false;

            if (!IsElementExistsInDocument(element.Element)) return;

            if (element.Element is AssemblyInstance)
            {
                // For an assembly, the overrides sit on the DirectShape box, which is cleared and
                // then deleted; the assembly itself is not touched.
                var lDSElement = GlobalSettings.Doc.GetElement(element.DirectShapeId);

                if (lDSElement is not null)
                {
                    Unhighlight(lDSElement);
                    GlobalSettings.Doc.Delete(lDSElement.Id);
                }
            }
            else
            {
                Unhighlight(element.Element);
            }
        }

        private void Unhighlight(Element elem)
        {
            var lViews =
                GlobalSettings.Uiapp.ActiveUIDocument.GetOpenUIViews().Select(q =>
                    GlobalSettings.Doc.GetElement(q.ViewId) as View).ToList();
            foreach (var lView in lViews)
            {
                var lAllow = lView.AreGraphicsOverridesAllowed();
                if (lAllow)
                {
                    // A fresh OverrideGraphicSettings removes every override on the element in
                    // that view, not only the highlight.
                    lView.SetElementOverrides(elem.Id, new OverrideGraphicSettings());
                }
            }
        }

        /// <summary>
        /// Create bounding box and change line style to visually show the selection of assembly instance
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="selectedElement"></param>
        private ElementId DrawBoundingBoxForElement(Document doc, Element selectedElement)
        {
            // Get the bounding box of the selected element
            var elBoundingBox = selectedElement.get_BoundingBox(new UIDocument(doc).ActiveGraphicalView);

            // The bounding box above is read relative to the active graphical view. No DirectShape
            // is created when no solid can be built from it.
            var lGeometryObject = GetGeometryFromBoundingBoxXyz(elBoundingBox);
            DirectShape elem = null;

            if (lGeometryObject is not null)
            {
                // The box becomes a Generic Models DirectShape in the document; its id is returned
                // so that removal can delete it.
                elem = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                elem.SetShape(new List<GeometryObject>() { lGeometryObject });
                SetLineStyleForDSElement(elem);
            }

            // Returns InvalidElementId when the solid could not be made.
            return elem?.Id ?? ElementId.InvalidElementId;
        }

        public void SetLineStyleForDSElement(Element elem)
        {
            var lViews =
                GlobalSettings.Uiapp.ActiveUIDocument.GetOpenUIViews().Select(q =>
                    GlobalSettings.Doc.GetElement(q.ViewId) as View).ToList();
            foreach (var lView in lViews)
            {
                var lAllow = lView.AreGraphicsOverridesAllowed();
                if (lAllow)
                {
                    // Overrides are applied separately in each open view, and the fill pattern and
                    // colors are looked up again on every pass.
                    var lSettings = lView.GetElementOverrides(elem.Id);
                    var id = GetIdOfSelectedFill();
                    var colors = GetBackgroundColors();
                    if (!id.Equals(ElementId.InvalidElementId))
                    {
                        lSettings.SetSurfaceForegroundPatternId(id);
                    }
                    lSettings.SetSurfaceForegroundPatternColor(colors.backColor);
                    // Transparency 90 on the 0 to 100 scale leaves the box faint, outlined with
                    // line weight 8 in the selection color.
                    lSettings.SetSurfaceTransparency(90);
                    lSettings.SetProjectionLineColor(colors.backColor);
                    lSettings.SetProjectionLineWeight(8);
                    lView.SetElementOverrides(elem.Id, lSettings);
                }
            }
        }

        private GeometryObject GetGeometryFromBoundingBoxXyz(BoundingBoxXYZ box)
        {
            var corners = new List<Curve>();

            // The base rectangle is built in the box's own coordinates, one unit below Min.Z;
            // Transform later moves the solid into model space.
            XYZ pt1 = new XYZ(box.Min.X, box.Min.Y, box.Min.Z - 1);
            XYZ pt2 = new XYZ(box.Max.X, box.Min.Y, box.Min.Z - 1);
            XYZ pt3 = new XYZ(box.Max.X, box.Max.Y, box.Min.Z - 1);
            XYZ pt4 = new XYZ(box.Min.X, box.Max.Y, box.Min.Z - 1);

            Solid figure = null;

            try
            {
                Line edge1 = Line.CreateBound(pt1, pt2);
                Line edge2 = Line.CreateBound(pt2, pt3);
                Line edge3 = Line.CreateBound(pt3, pt4);
                Line edge4 = Line.CreateBound(pt4, pt1);

                corners.Clear();

                corners.Add(edge1);
                corners.Add(edge2);
                corners.Add(edge3);
                corners.Add(edge4);

                // Worked example: Min.Z 0 and Max.Z 10 give a base at -1 and a height of 12, so
                // the solid spans -1 to 11, one unit past the box at each end.
                double height = box.Max.Z - box.Min.Z + 2; // Add some margin for safety  
                CurveLoop profile = CurveLoop.Create(corners);
                List<CurveLoop> loops = new List<CurveLoop>() { profile };
                Solid transformSolid = GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, height);

                figure = SolidUtils.CreateTransformed(transformSolid, box.Transform);
            }
            catch
            {
            }

            // Any exception during construction, for example an edge too short because the box is
            // flat in X or Y, leaves figure null.
            return figure;
        }

        private void SetSelectionSettings(OverrideGraphicSettings settings)
        {
            var colors = GetBackgroundColors();
            var id = GetIdOfSelectedFill();

            settings.SetProjectionLineColor(colors.backColor);
            SetColors(settings, colors, id);

            // Halftone is requested only when Revit's selection color option is set to
            // semitransparent.
            if (colors.isTransparent)
            {
                settings.SetHalftone(true);
            }
        }

        private void SetColors(OverrideGraphicSettings settings, (Color backColor, Color backgroundColor, bool isTransparent) colors, ElementId id)
        {
            // Both surface pattern slots get the selection color and the solid fill id.
            settings.SetSurfaceBackgroundPatternColor(colors.backColor);
            settings.SetSurfaceForegroundPatternColor(colors.backColor);

            settings.SetSurfaceBackgroundPatternId(id);
            settings.SetSurfaceForegroundPatternId(id);
        }

        private (Color backColor, Color backgroundColor, bool isTransparent) GetBackgroundColors()
        {
            (Color backColor, Color backgroundColor, bool isTransparent) result =
                (new Color(byte.MaxValue, 0, byte.MaxValue), new Color(byte.MaxValue, 0, byte.MaxValue), false);

            // The values come from Revit's application ColorOptions: the selection color, the
            // background color and the semitransparent flag.
            result = GetViewDetestedColorOptions();
            return result;
        }

        private (Color backColor, Color backgroundColor, bool isTransparent) GetViewDetestedColorOptions()
        {
            var options = ColorOptions.GetColorOptions();
            (Color backColor, Color backgroundColor, bool isTransparent) cl = (options.SelectionColor, options.BackgroundColor, options.SelectionSemitransparent);
            return cl;
        }

        private ElementId GetIdOfSelectedFill()
        {
            var doc = GlobalSettings.Doc;
            // Finds the first fill pattern in the document that is a solid fill. If none exists it
            // returns InvalidElementId, and SetLineStyleForDSElement then leaves the foreground
            // pattern unchanged.
            var fptRep = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(q => q.GetFillPattern().IsSolidFill);
            var id = fptRep == null ? ElementId.InvalidElementId : fptRep.Id;
            return id;
        }

        private bool IsElementExistsInDocument(Element element)
        {
            // IsValidObject turns false once the element has been deleted, so entries whose
            // element left the model are skipped.
            var isValid = element is not null && element.IsValidObject && !element.Id.Equals(ElementId.InvalidElementId);
            return isValid;
        }
    }
}
