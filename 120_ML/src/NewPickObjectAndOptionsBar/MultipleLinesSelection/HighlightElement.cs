/*
 * Wraps a picked line reference so it can be highlighted and its look restored, and adds a factory
 * that keeps one wrapper per reference. At construction each wrapper records the element's graphic
 * overrides in the active views that allow line overrides. Highlight passes the element to the
 * interface manager, and Unhighlight writes the recorded overrides back. The factory reuses a
 * matching wrapper, so the restored overrides are the ones read when the reference was first
 * wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    using View = Autodesk.Revit.DB.View;
    public class HighlightElement
    {
        /// <summary>
        /// Keyed by view id, and holds only views that could hide lines and allowed graphic
        /// overrides when the wrapper was built.
        /// </summary>
        private Dictionary<ElementId, OverrideGraphicSettings> originalOverrides;
        private readonly Curve geometryCurve;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool isHighlighted;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly Reference reference;
        public HighlightElement(Reference reference)
        {
            // Assigned first because the calls below read it through the Reference property.
            this.reference = reference;
            SetHighlighted(false);
            originalOverrides = GetOriginalOverrides();
            geometryCurve = GetGeometryCurve();
        }

        private Curve GetGeometryCurve()
        {
            var element = Handlers.ApplicationSettings.LineSelectionState.Doc.GetElement(Reference);
            var curveElement = element as CurveElement;
            // Elements that are not curve elements have no geometry curve here.
            if (!(element is CurveElement))
            {
                return null;
            }

            return curveElement.GeometryCurve;
        }

        private Dictionary<ElementId, OverrideGraphicSettings> GetOriginalOverrides()
        {
            Dictionary<ElementId, OverrideGraphicSettings> dictionary = Handlers.ApplicationSettings.LineSelectionState.ActiveViews.Where(a => a.CanCategoryBeHidden(new ElementId(BuiltInCategory.OST_Lines)) && a.AreGraphicsOverridesAllowed())
                .ToDictionary(a => a.Id, new Func<View, OverrideGraphicSettings>(GetElementOverrides));

            return dictionary;
        }

        public void Highlight()
        {
            Handlers.ApplicationSettings.LineSelectionState.InterfaceManager.SetHighlightingSettings(this.Reference.ElementId);
            SetHighlighted(true);
        }

        public void Unhighlight()
        {
            RestoreOverrides();
            SetHighlighted(false);
        }


        /// <summary>
        /// Views opened after construction have no recorded entry and are skipped. Recorded views
        /// that are no longer in ActiveViews are not touched.
        /// </summary>
        private void RestoreOverrides()
        {
            foreach (var view in Handlers.ApplicationSettings.LineSelectionState.ActiveViews)
            {
                if (!originalOverrides.ContainsKey(view.Id))
                {
                    continue;
                }

                OverrideGraphicSettings overrideGraphicSettings = originalOverrides[view.Id];
                view.SetElementOverrides(this.Reference.ElementId, overrideGraphicSettings);
            }
        }

        public bool IsHighlighted => isHighlighted;

        private void SetHighlighted(bool highlighted)
        {
            isHighlighted = highlighted;
        }

        public Reference Reference => reference;

        /// <summary>
        /// Only applies pre-highlight overrides through the interface manager and leaves
        /// IsHighlighted unchanged.
        /// </summary>
        public void PreHighlight()
        {
            Handlers.ApplicationSettings.LineSelectionState.InterfaceManager.SetPreHighlightOverrides(Reference.ElementId);
        }

        private OverrideGraphicSettings GetElementOverrides(View view)
        {
            return view.GetElementOverrides(Reference.ElementId);
        }
    }

    public class HighlightedElementFactory
    {
        private ReferenceComparer referenceComparer;
        private IList<HighlightElement> highlightElements;

        public HighlightedElementFactory(ReferenceComparer referenceComparer)
        {
            this.referenceComparer = referenceComparer;
        }

        /// <summary>
        /// Returns the registered wrapper for this reference, otherwise builds and registers a new
        /// one.
        /// </summary>
        public HighlightElement Create(Reference reference)
        {
            return FindExisting(reference) ?? CreateAndRegister(reference);
        }

        /// <summary>
        /// Must run before Create, which searches this list, and calling it again drops every
        /// earlier wrapper.
        /// </summary>
        public void Init()
        {
            highlightElements = new List<HighlightElement>();
        }

        private HighlightElement CreateAndRegister(Reference reference)
        {
            var item = this.CreateHighlightElement(reference);
            highlightElements.Add(item);
            return item;
        }

        private HighlightElement CreateHighlightElement(Reference reference)
        {
            Handlers.ApplicationSettings.LineSelectionState.Doc.GetElement(reference);
            HighlightElement result = new HighlightElement(reference);
            return result;
        }

        private HighlightElement FindExisting(Reference reference)
        {
            // The first wrapper for which ReferenceComparer.Compare returns true is used.
            return highlightElements.FirstOrDefault(highlightElement => referenceComparer.Compare(reference, highlightElement.Reference));
        }
    }
}
