/*
 * Gives a 3D view a temporary horizontal sketch plane just above or below the visible model, and
 * later puts the view back. Activate first swaps in a vertical plane through the origin while the
 * camera looks straight down. It then builds the horizontal plane and creates temporary
 * DirectShape points. With the points in place it shows the work plane, assigns the new plane,
 * restores the saved camera and deletes the points. The plane's height is the combined bounding
 * box of visible elements, clamped into the active section box and then into the work-plane host's
 * bounds. Reset undoes the sketch plane, the graphic overrides, the work-plane display and the
 * bottom offset of the view's dependent Viewers element, using values captured by the constructor,
 * Activate and OverrideSettingsForWorkPlane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace AlignmentCreator.ViewsProcessing
{
    public class View3DSketchPlaneFactory : ISketchPlaneFactory
    {
        private readonly View3D view;
        private readonly Document document;
        /// <summary>
        /// Camera captured by SetTopViewOrientation and restored in DrawSketchPlaneForView; it is
        /// captured even when the view is locked.
        /// </summary>
        private ViewOrientation3D savedOrientation;
        /// <summary>
        /// Ids of the temporary point shapes; null until DrawSketchPlaneForView runs, and an empty
        /// list when the section box path finds no box.
        /// </summary>
        private IList<ElementId> fakeElementIds;
        /// <summary>
        /// Sketch plane the view had at construction, assigned back by Reset.
        /// </summary>
        private readonly SketchPlane initialSketchPlane;
        /// <summary>
        /// Overrides of fadedElement saved by OverrideSettingsForWorkPlane; Reset restores them
        /// only when this is non-null.
        /// </summary>
        private OverrideGraphicSettings initialOverrides;
        /// <summary>
        /// Bottom offset of fadedElement before Activate set it to zero; null means there is
        /// nothing to restore.
        /// </summary>
        private double? initialBottomOffset;
        /// <summary>
        /// First element of the Viewers category that depends on the view, or null; every
        /// faded-element step returns early when it is null.
        /// </summary>
        private readonly Element fadedElement;
        private readonly FiltersFactory filters;
        private readonly DirectShapeCreator shapeCreator;
        private readonly InterfaceManager interfaces;
        /// <summary>
        /// Set only after every step of Activate completes, so an exception in any step leaves it
        /// false; Reset does not clear it.
        /// </summary>
        public bool IsActivated { get; private set; }

        public View3DSketchPlaneFactory(
            View3D view3D,
            FiltersFactory filtersFactory, 
            DirectShapeCreator directShapeCreator, 
            InterfaceManager interfaceManager)
        {
            view = view3D;
            document = view3D.Document;
            initialSketchPlane = view3D.SketchPlane;
            // Needs document assigned first, because GetFadedSectionBoxOrEdge resolves ids through
            // that field.
            fadedElement = GetFadedSectionBoxOrEdge(view3D);
            IsActivated = false;
            filters = filtersFactory;
            shapeCreator = directShapeCreator;
            interfaces = interfaceManager;
        }

        /// <summary>
        /// Order matters: ClearSketchingPlaneToView stores the camera that DrawSketchPlaneForView
        /// later restores. With maxElevationNeeded the plane sits one unit above the highest
        /// visible box top, otherwise one unit below the lowest bottom.
        /// </summary>
        public void Activate(bool maxElevationNeeded)
        {
            ClearSketchingPlaneToView();
            DrawSketchPlaneForView(maxElevationNeeded);
            ChangeFadedElementSectionToHidden();
            IsActivated = true;
        }

        private void ClearSketchingPlaneToView()
        {
            // Vertical plane through the origin whose normal is X, or Y when the view direction
            // equals ±X.
            var plane = Plane.CreateByNormalAndOrigin(GetBasisAlongViewDirection(), XYZ.Zero);
            var sp = SketchPlane.Create(document, plane);
            // The camera is turned before the plane is assigned, and the original camera is kept
            // in savedOrientation.
            SetTopViewOrientation();
            view.SketchPlane = sp;
        }

        private XYZ GetBasisAlongViewDirection()
        {            
            var normalizedViewDirection = view.ViewDirection.Normalize();
            var isXBasisChosen = !normalizedViewDirection.Equals(XYZ.BasisX) 
                                 && !normalizedViewDirection.Equals(XYZ.BasisX.Negate());
            var result = isXBasisChosen ? XYZ.BasisX : XYZ.BasisY;
            return result;
        }

        private void SetTopViewOrientation()
        {
            savedOrientation = view.GetOrientation();
            // The eye position stays, up becomes +Y and forward becomes -Z, so the camera looks
            // straight down.
            var orientation =
                new ViewOrientation3D(savedOrientation.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate());

            // Locked views keep their camera, and any exception from SetOrientation is ignored,
            // leaving the view as it was.
            if (!view.IsLocked)
            {
                try
                {
                    view.SetOrientation(orientation);
                }
                catch (Exception)
                {
                }
            }
        }

        private void DrawSketchPlaneForView(bool maxElevationNeeded)
        {
            var sketchPlane = GetSketchPlaneForView(maxElevationNeeded);
            // The temporary points exist only from here until DeleteFakeElements below, spanning
            // the work-plane display and the sketch plane switch.
            fakeElementIds = CreateFakeElements();

            ShowPlaneOnView();
            view.SketchPlane = sketchPlane;

            if (!view.IsLocked)
            {
                try
                {
                    // Returns to the camera captured by SetTopViewOrientation.
                    view.SetOrientation(savedOrientation);
                }
                catch (Exception)
                {
                }
            }

            DeleteFakeElements();
        }
        
        private void ShowPlaneOnView()
        {
            view.ShowActiveWorkPlane();
        }

        private SketchPlane GetSketchPlaneForView(bool maxElevationNeeded)
        {
            Plane plane = null;
            var elevation = TryGetElevationFor(maxElevationNeeded);
            // Horizontal plane, normal Z, at the computed elevation.
            plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation));
            var sketchPlane = SketchPlane.Create(document, plane);
            return sketchPlane;
        }

        private double TryGetElevationFor(bool maxElevationNeeded)
        {
            var desiredElevation = GetDesiredElevation(maxElevationNeeded);
            var elevation = TryGetElevationFor(desiredElevation);

            return elevation;
        }

        private double TryGetElevationFor(double desiredElevation)
        {
            // The section box clamp runs before the host clamp, so the host bounds decide last.
            var clippedElevation = GetClippedElevationSuitableForCropRegion(desiredElevation);
            var elevation = TryGetElevationSuitableForElementHost(clippedElevation);

            return elevation;
        }

        #region elevations
        /// <summary>
        /// With a valid work-plane host id, keeps desiredElevation only when it lies strictly
        /// between the host box's bottom and top, otherwise drops to 0.01 below the top. Example:
        /// host box Z 0 to 12 with desired 20 gives 11.99, while desired 5 stays 5. A null box
        /// leaves the value unchanged.
        /// </summary>
        private double TryGetElevationSuitableForElementHost(double desiredElevation)
        {
            double elevation;
            if (!ShouldTryGetElevationSuitableForElementHost())
            {
                elevation = desiredElevation;
            }
            else
            {
                var hostIdParam = view.get_Parameter(BuiltInParameter.VIEW_ELEMENT_WORKPLANE_ID);
                var hostId = hostIdParam.AsElementId();
                var bb = document.GetElement(hostId).get_BoundingBox(view);
                if (bb == null)
                {
                    elevation = desiredElevation;
                }
                else
                {
                    var boundsLowerZ = bb.Min.Z;
                    var boundsUpperZ = bb.Max.Z;
                    var isCorrectElevation = desiredElevation > boundsLowerZ && desiredElevation < boundsUpperZ;
                    if (isCorrectElevation)
                    {
                        elevation = desiredElevation;
                    }
                    else
                    {
                        elevation = boundsUpperZ - 0.01;
                    }
                }
            }

            return elevation;            
        }

        private bool ShouldTryGetElevationSuitableForElementHost()
        {
            // True when the view's work-plane host parameter holds an id other than
            // InvalidElementId.
            var result = view.get_Parameter(BuiltInParameter.VIEW_ELEMENT_WORKPLANE_ID)
                             .AsElementId()
                             .Equals(ElementId.InvalidElementId) == false;
            return result;
        }

        /// <summary>
        /// Applies only with an active section box. Min and Max are mapped through the box
        /// Transform into model coordinates before their Z is compared. A value on or outside the
        /// range becomes 0.01 below the top, e.g. desired 31 against Z 0 to 30 gives 29.99.
        /// </summary>
        private double GetClippedElevationSuitableForCropRegion(double desiredElevation)
        {
            double elevation;
            if (ShouldTryGetElevationSuitableForView() == false)
            {
                elevation = desiredElevation;
            }
            else
            {
                var bb = GetBoundingBoxForSectionBoxOrSelf();
                if (bb == null)
                {
                    elevation = desiredElevation;
                }
                else
                {
                    double lowerZ = bb.Transform.OfPoint(bb.Min).Z;
                    double upperZ = bb.Transform.OfPoint(bb.Max).Z;
                    var isCorrectElevation = desiredElevation > lowerZ && desiredElevation < upperZ;
                    if (isCorrectElevation)
                    {
                        elevation = desiredElevation;
                    }
                    else
                    {
                        elevation = upperZ - 0.01;
                    }
                }
            }

            return elevation;
        }

        private BoundingBoxXYZ GetBoundingBoxForSectionBoxOrSelf()
        {
            // A collector scoped to the view returns only elements visible in it, so a hidden
            // section box is searched for next.
            var sb = new FilteredElementCollector(document, view.Id).OfCategory(BuiltInCategory.OST_SectionBox)
                .FirstOrDefault();
            BoundingBoxXYZ result;
            if (sb == null)
            {
                // Takes the first section box element in the document that is hidden in this view.
                sb = new FilteredElementCollector(document)
                    .OfCategory(BuiltInCategory.OST_SectionBox).Where(s => s.IsHidden(view))
                    .FirstOrDefault();
                if (sb != null)
                {
                    // Unhide, regenerate, read the bounds, then hide and regenerate again, so the
                    // box is read while shown and the view ends hidden as it started.
                    view.UnhideElements(new List<ElementId>() {sb.Id});
                    sb.Document.Regenerate();
                    var bb = sb.get_BoundingBox(view);
                    view.HideElements(new List<ElementId>() {sb.Id});
                    sb.Document.Regenerate();
                    result = bb;
                }
                else
                {
                    result = null;
                }
            }
            else
            {
                result = sb.get_BoundingBox(view);
            }
            
            return result;
        }

        /// <summary>
        /// In case of cropped 3d view we don't want to have elevation out of view range to be able to use our sketchplane.
        /// </summary>
        /// <returns></returns>
        private bool ShouldTryGetElevationSuitableForView()
        {
            var result = view.IsSectionBoxActive;
            return result;
        }

        private double GetDesiredElevation(bool maxElevationNeeded)
        {
            var result = maxElevationNeeded ? GetMaxElevation() : GetMinElevation();
            return result;
        }

        /// <summary>
        /// Static counterpart of GetMaxElevation for any document and view, using a fresh
        /// FiltersFactory; the result is the top of the union box plus one unit.
        /// </summary>
        public static double GetMaxElevationOnView(Document doc, View3D view)
        {
            var filter = new FiltersFactory();
            var elements = new FilteredElementCollector(doc, view.Id)
                                              .WhereElementIsNotElementType().ToList();
            var boundingBoxes = elements.Where(e => filter.IsElementsBoundingBoxProper(e)).Where(e => IsNotHiddenNotInTemporaryViewMode(e, view))
                  .Select(e => e.get_BoundingBox(view)).Where(b => b != null).ToList();
            // Aggregate has no seed, so an empty list of boxes throws InvalidOperationException;
            // otherwise the first box is grown in place to hold all the others.
            var elevation = boundingBoxes.Aggregate((b1, b2) =>
            {
                ExpandToContainStatic(b1, b2);
                return b1;
            }).Max.Z + 1;
            return elevation;
        }

        /// <summary>
        /// Unions the boxes of visible, non-type elements accepted by filters and adds one unit to
        /// the top. Example: tops at Z 10 and 14 give 15. With no boxes, Aggregate throws.
        /// </summary>
        private double GetMaxElevation()
        {
            var elevation = new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType()
                .Where(filters.IsElementsBoundingBoxProper).Where(a => IsNotHiddenNotInTemporaryViewMode(a))
                .Select(e => e.get_BoundingBox(view)).Where(b => b != null)
                .Aggregate((b1, b2) =>
                {
                    ExpandToContain(b1, b2);
                    return b1;
                }).Max.Z + 1;
            return elevation;
        }

        /// <summary>
        /// Same union as GetMaxElevation, but one unit below the lowest bottom: bottoms at -2 and 3
        /// give -3.
        /// </summary>
        private double GetMinElevation()
        {
            var elevation = new FilteredElementCollector(document, view.Id).WhereElementIsNotElementType()
                .Where(filters.IsElementsBoundingBoxProper).Where(a => IsNotHiddenNotInTemporaryViewMode(a))
                .Select(e => e.get_BoundingBox(view)).Where(b => b != null)
                .Aggregate((b1, b2) =>
                {
                    ExpandToContain(b1, b2);
                    return b1;
                }).Min.Z - 1;
            return elevation;
        }

        #region IsNotHiddenNotInTemporaryViewMode
        /// <summary>
        /// While temporary hide/isolate is on, every element passes regardless of its hidden state;
        /// otherwise only elements not hidden in the view pass.
        /// </summary>
        private bool IsNotHiddenNotInTemporaryViewMode(Element a)
        {
            var result = view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) || a.IsHidden(view) == false;
            return result;
        }

        private static bool IsNotHiddenNotInTemporaryViewMode(Element a, View3D view3D)
        {
            var result = view3D.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) || a.IsHidden(view3D) == false;
            return result;
        }
        #endregion IsNotHiddenNotInTemporaryViewMode

        /// <summary>
        /// Grows bb in place, axis by axis, to include p: Min (0,0,0), Max (1,1,1) with p
        /// (2,-1,0.5) becomes Min (0,-1,0), Max (2,1,1).
        /// </summary>
        public void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(
                Math.Min(bb.Min.X, p.X),
                Math.Min(bb.Min.Y, p.Y),
                Math.Min(bb.Min.Z, p.Z));

            bb.Max = new XYZ(
                Math.Max(bb.Max.X, p.X),
                Math.Max(bb.Max.Y, p.Y),
                Math.Max(bb.Max.Z, p.Z));
        }

        /// <summary>
        /// Including both corners of other covers its whole box, since the box spans between them.
        /// </summary>
        public void ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContain(bb, other.Min);
            ExpandToContain(bb, other.Max);
        }

        public static void ExpandToContainStatic(BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(
                Math.Min(bb.Min.X, p.X),
                Math.Min(bb.Min.Y, p.Y),
                Math.Min(bb.Min.Z, p.Z));

            bb.Max = new XYZ(
                Math.Max(bb.Max.X, p.X),
                Math.Max(bb.Max.Y, p.Y),
                Math.Max(bb.Max.Z, p.Z));
        }

        public static void ExpandToContainStatic(BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContainStatic(bb, other.Min);
            ExpandToContainStatic(bb, other.Max);
        }
        #endregion elevations

        private IList<ElementId> CreateFakeElements()
        {
            // One DirectShape per point via shapeCreator; an empty point list creates no elements.
            var result = GetFakeGeometry().Select(Point.Create)
                .Select(p => shapeCreator.Create(p)).ToList();
            return result;
        }

        private IList<XYZ> GetFakeGeometry()
        {
            // With an active section box, two points inside the box; otherwise six fixed points on
            // the axes.
            var result = ShouldTryGetElevationSuitableForView() ? GetFakeGeometryFromCropRegion() : GetFakeGeometryFromConvexHull();
            return result;
        }

        private IList<XYZ> GetFakeGeometryFromCropRegion()
        {
            var sectionBox = GetBoundingBoxForSectionBoxOrSelf();
            IList<XYZ> result;
            if (sectionBox != null)
            {
                // Moves each corner 0.1 along the box diagonal toward the other, in box
                // coordinates, then maps both into model coordinates. Example: Min (0,0,0) and Max
                // (10,0,0) give (0.1,0,0) and (9.9,0,0) before the transform.
                var direction = (sectionBox.Max - sectionBox.Min).Normalize();
                result = new List<XYZ>() {sectionBox.Min + direction * 0.1, sectionBox.Max - direction * 0.1}
                    .Select(p => sectionBox.Transform.OfPoint(p)).ToList();
                return result;
            }
            
            // No section box found means no points and so no fake elements.
            return new List<XYZ>();
        }

        private IList<XYZ> GetFakeGeometryFromConvexHull()
        {
            // Six points on the positive and negative X, Y and Z axes, all at the same distance
            // from the origin.
            var result = new List<XYZ>()
            {
                new XYZ(0, 0, -29999),
                new XYZ(-29999, 0, 0), new XYZ(0, 29999, 0),
                new XYZ(29999, 0, 0), new XYZ(0, -29999, 0), new XYZ(0, 0, 29999)
            };
            return result;
        }

        private void ChangeFadedElementSectionToHidden()
        {
            if (fadedElement == null)
            {
                return;
            }

            // Records the current bottom offset, then sets it to zero; a missing parameter leaves
            // initialBottomOffset null, so Reset skips it.
            var elevationParameter = fadedElement.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_BOTTOM);
            initialBottomOffset = elevationParameter?.AsDouble();
            elevationParameter?.Set(0);
        }

        /// <summary>
        /// Reverses Activate and OverrideSettingsForWorkPlane: the sketch plane, the overrides, the
        /// work-plane display, then the bottom offset.
        /// </summary>
        public void Reset()
        {
            SetSketchPlaneBackToView();
            ResetGraphicsSettings();
            view.HideActiveWorkPlane();
            ResetFadingViewRangeElementSectionBox();
        }

        private void SetSketchPlaneBackToView()
        {
            view.SketchPlane = initialSketchPlane;
        }

        private void ResetFadingViewRangeElementSectionBox()
        {
            if (initialBottomOffset == null)
            {
                return;
            }

            if (fadedElement == null)
            {
                return;
            }

            var elevationParameter = fadedElement.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_BOTTOM);
            if (initialBottomOffset != null && elevationParameter != null)
            {
                elevationParameter.Set(initialBottomOffset.Value);
            }
        }

        private void ResetGraphicsSettings()
        {
            if (fadedElement == null || initialOverrides == null)
            {
                return;
            }

            // Views that disallow graphic overrides keep their current ones.
            if (view.AreGraphicsOverridesAllowed() == false)
            {
                return;
            }

            view.SetElementOverrides(fadedElement.Id, initialOverrides);
        }

        public void OverrideSettingsForWorkPlane()
        {
            if (fadedElement == null)
            {
                return;
            }

            // Overrides are captured before the new settings are applied, so ResetGraphicsSettings
            // can put them back.
            initialOverrides = view.GetElementOverrides(fadedElement.Id);
            interfaces.SetSettingsForWorkPlane(fadedElement.Id, view);
        }

        public void Hide()
        {
            view.HideActiveWorkPlane();
        }

        /// <summary>
        /// Hides each Viewers-category element visible in the view that can be hidden, except
        /// fadedElement; nothing happens when none qualify.
        /// </summary>
        public void ResetViewSettings()
        {
            var viewSettings = GetViewSettings();
            if (viewSettings.Any() == false)
            {
                return;
            }

            view.HideElements(viewSettings);
        }

        private IList<ElementId> GetViewSettings()
        {
            var result = new FilteredElementCollector(document, view.Id).OfCategory(BuiltInCategory.OST_Viewers)
                .Where(vs => fadedElement == null || vs.Id.Equals(fadedElement.Id) == false)
                .Where(vs => vs.CanBeHidden(view)).Where(vs => vs.IsHidden(view) == false).Select(e => e.Id).ToList();
            return result;
        }

        private Element GetFadedSectionBoxOrEdge(View view)
        {
            // Takes the first dependent element of the Viewers category, or null if the view has
            // none.
            var boundComplexId = view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_Viewers));
            var result = boundComplexId.Select(document.GetElement).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// Needs fakeElementIds set by DrawSketchPlaneForView, since the field is null before that.
        /// An empty list returns without touching the document.
        /// </summary>
        public void DeleteFakeElements()
        {
            if (fakeElementIds.Any() == false)
            {
                return;
            }

            document.Delete(fakeElementIds);
        }
    }
}
