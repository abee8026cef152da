/*
 * Runs an interactive point pick in the active Revit view and returns the model curves the user
 * chose. In elevation mode, the filter's Selected event calls SelectionChanged while the cursor
 * moves. SelectionChanged asks RevitChainElementsCollector for the connected chain, paints it with
 * a blue override and remembers the chain's unique ids and the last hovered reference. When the
 * pick ends, the method returns the stored chain, falls back to the last hovered curve, or flags a
 * line to be drawn. The overrides each element had before highlighting are kept in a dictionary
 * and written back after every hover and when the pick ends. The hook organiser stays registered
 * only while the pick runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using ML.NewPickObjectAndOptionsBar.Handlers;
using ML.NewPickObjectAndOptionsBar.MultipleLinesSelection;
using ML.NewPickObjectAndOptionsBar.SelectionFilters;

using ML.Entities.Selection.Filters;


namespace ML.NewPickObjectAndOptionsBar.MLSelection
{
    public class MLSelectionProvider
    {
        /// <summary>
        /// Registered just before the pick starts and unregistered in the finally block, so it is
        /// active only during PickObject.
        /// </summary>
        private readonly HookOrganiser mHookOrganiser;

        /// <summary>
        /// Maps each highlighted element id to the overrides it had before it was painted. It is
        /// emptied after every restore, so it only ever describes the chain highlighted right now.
        /// </summary>
        private readonly IDictionary<ElementId, OverrideGraphicSettings> mGraphicOverrides =
            new Dictionary<ElementId, OverrideGraphicSettings>();

        private readonly RevitChainElementsCollector mChainElementsCollector;
        /// <summary>
        /// Blue projection lines of weight 2, applied to every element of a chain that has more
        /// than one member.
        /// </summary>
        private readonly OverrideGraphicSettings mDefaultGraphicOverrideSettings;
        private UIDocument mUidoc;

        /// <summary>
        /// Unique ids of the highlighted chain. It is emptied when nothing valid is hovered or the
        /// chain is a single line, and SelectModelCurvesChain returns its curves in elevation mode.
        /// </summary>
        private List<string> mElevationsModelLinesIds = new List<string>();

        /// <summary>
        /// The element last seen under the cursor. It is used when the final click lands on
        /// something that is not a model curve.
        /// </summary>
        private Reference mLastSelection = null;

        public MLSelectionProvider(UIDocument uidoc,
            RevitChainElementsCollector chainElementsCollector, HookOrganiser hookOrganiser)
        {
            mUidoc = uidoc;
            mChainElementsCollector = chainElementsCollector;
            mHookOrganiser = hookOrganiser;

            mDefaultGraphicOverrideSettings = new OverrideGraphicSettings();
            mDefaultGraphicOverrideSettings.SetProjectionLineColor(new Color(0x00, 0x00, 0xc8));
            mDefaultGraphicOverrideSettings.SetProjectionLineWeight(2);
        }

        /// <summary>
        /// The middle Line item of the tuple is null on every path. A miss gives all nulls, a
        /// cancel gives an empty curve sequence, and a text note gives only its reference.
        /// </summary>
        public (IEnumerable<ModelCurve>, Line, Reference) SelectModelCurvesChain(bool isSetElevation)
        {
            ISelectionFilter myFilter = null;

            // Only the elevation filter has its Selected event wired, so hover highlighting
            // happens only in this mode.
            if (isSetElevation)
            {
                var modelLinesFilter = new ModelCurvesSelectionFilter(mUidoc);
                modelLinesFilter.Selected += SelectionChanged;
                myFilter = modelLinesFilter;
            }
            else
            {
                myFilter = new ModelLinesSelectionFilter(mUidoc);
            }
            var doc = mUidoc.Document;

            try
            {
                mHookOrganiser.Register();

                // PointOnElement is used so that the reference carries a GlobalPoint for the
                // drawing case.
                Reference refer = mUidoc.Selection.PickObject(ObjectType.PointOnElement, myFilter, "Выберите первую линию или под курсором выбранная линия");

                var needToDraw = false;

                if (refer != null)
                {
                    var elem = doc.GetElement(refer);
                    if (elem != null)
                    {
                        if (isSetElevation)
                        {
                            // In elevation mode, a click on a non-curve reuses the last hovered
                            // curve if it had a point. Otherwise the click point is stored as a
                            // request to draw a line.
                            if (!(elem is ModelCurve))
                            {
                                var elem1 = doc.GetElement(mLastSelection);
                                if (elem1 is ModelCurve && mLastSelection.GlobalPoint != null)
                                {
                                    refer = mLastSelection;
                                }
                                else
                                {
                                    ApplicationSettings.PickedPointForDrawing = refer.GlobalPoint;
                                    ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;

                                    needToDraw = true;
                                }
                            }
                        }
                        else if ((!(elem is TextNote)) && (!(elem is ModelCurve)))
                        {
                            ApplicationSettings.PickedPointForDrawing = refer.GlobalPoint;
                            ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
                            needToDraw = true;
                        }
                    }

                    if (needToDraw)
                    {
                        // The caller reads the point and the draw flag from ApplicationSettings,
                        // so no curves are returned here.
                        return (null, null, null);
                    }
                    else if (elem is TextNote)
                    {
                        return (null, null, refer);
                    }

                    List<ModelCurve> result = null;
                    if (isSetElevation)
                    {
                        // The whole stored chain is returned, resolved from unique ids, not just
                        // the clicked element. A single-line chain leaves the list empty.
                        result = mElevationsModelLinesIds.Select(x => doc.GetElement(x)).Cast<ModelCurve>().ToList();
                    }
                    else
                    {
                        result = new List<ModelCurve> { elem as ModelCurve };
                    }

                    return (result, null, refer);
                }
                else
                {
                    return (null, null, null);
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // A cancelled pick yields an empty sequence, unlike the all-null tuple returned on
                // a miss.
                return (Enumerable.Empty<ModelCurve>(), null, null);
            }
            catch (Autodesk.Revit.Exceptions.InternalException)
            {
                return (Enumerable.Empty<ModelCurve>(), null, null);
            }
            finally
            {
                // The saved overrides are written back, so the highlight colours leave the view
                // when the pick ends.
                if (mGraphicOverrides.Count > 0)
                {
                    using (var tr = new Transaction(mUidoc.Document))
                    {
                        tr.Start("Reset previous overrides");
                        foreach (var graphicOverride in mGraphicOverrides)
                        {
                            mUidoc.ActiveGraphicalView.SetElementOverrides(graphicOverride.Key, graphicOverride.Value);
                        }
                        tr.Commit();
                    }
                }
                // Cleared on every exit, so the next pick does not restore stale overrides.
                mGraphicOverrides.Clear();

                mHookOrganiser.Unregister();
            }
        }

        /// <summary>
        /// In a 3D view with an active section box, only the hovered reference is recorded and
        /// nothing is highlighted. Otherwise the reset and highlight transactions run inside a
        /// group.
        /// </summary>
        private void SelectionChanged(object sender, ML.Entities.Selection.Filters.ElementSelectionEventArgs e)
        {
            bool mMode = false;

            var view = mUidoc.ActiveGraphicalView;
            if (view is View3D)
            {
                mMode = ((View3D)view).IsSectionBoxActive;
            }

            if (!mMode)
            {
                using (var tg = new TransactionGroup(mUidoc.Document))
                {
                    tg.Start("Select an object - highlight the chain");

                    SelectionChanged(e.Element, e.IsFilterPassed);

                    // Assimilate merges the inner transactions into one undo entry.
                    tg.Assimilate();
                }
            }
            else
            {
                mLastSelection = e.Element == null ? null : new Reference(e.Element);
            }
        }

        /// <summary>
        /// Restores the overrides of the previous chain, then looks up and paints the chain of the
        /// new element.
        /// </summary>
        private void SelectionChanged(Element element, bool isFilterPassed)
        {
            var view = mUidoc.ActiveGraphicalView;
            // When overrides are not allowed, the method returns before mLastSelection and the
            // stored chain are updated, so they keep their previous values.
            if (!view.AreGraphicsOverridesAllowed())
            {
                return;
            }

            using (var tr = new Transaction(mUidoc.Document))
            {
                tr.Start("Reset previous overrides");

                foreach (var graphicOverride in mGraphicOverrides)
                {
                    view.SetElementOverrides(graphicOverride.Key, graphicOverride.Value);
                }

                tr.Commit();
            }

            mGraphicOverrides.Clear();

            mLastSelection = element == null ? null : new Reference(element);

            if (element == null || !isFilterPassed)
            {
                // Resets the collector's level and collection, so the next chain starts again from
                // its first variant.
                mChainElementsCollector.ResetCurrentSelection();
                mElevationsModelLinesIds = new List<string>();
            }
            else
            {
                // Ids of the chain variant chosen by the collector's current level.
                var connectedElementIds = mChainElementsCollector.FindChainedElements(mLastSelection).ToList(); // пришлось сделать reference и брать его

                // если есть только 1 линия - то линию трогать не надо

                if (connectedElementIds.Count == 1)
                {
                    // A lone line is neither highlighted nor stored.
                    mElevationsModelLinesIds = new List<string>();
                }
                else
                {
                    using (var tr = new Transaction(mUidoc.Document))
                    {
                        tr.Start("Select an object - highlight the chain");

                        foreach (var connectedElementId in connectedElementIds)
                        {
                            // The old overrides are saved before they are replaced, so the finally
                            // block or the next hover can put them back.
                            mGraphicOverrides.Add(connectedElementId, view.GetElementOverrides(connectedElementId));
                            view.SetElementOverrides(connectedElementId, mDefaultGraphicOverrideSettings);
                        }

                        tr.Commit();
                    }

                    // Stored as unique ids. SelectModelCurvesChain turns them back into elements
                    // with doc.GetElement.
                    var elevationsModelLinesIds = connectedElementIds.Select(x => mUidoc.Document.GetElement(x).UniqueId).ToList();

                    // The stored chain is replaced whenever the new one differs, so it always
                    // matches the highlighted chain.
                    if (!elevationsModelLinesIds.SequenceEqual(mElevationsModelLinesIds))
                    {
                        mElevationsModelLinesIds = elevationsModelLinesIds;
                    }
                }
            }
        }
    }
}
