/*
 * Wraps a Revit element, given either directly or resolved from a picked reference. On
 * construction it records whether the element is a link instance and captures the element's
 * graphic overrides in each printable view that supports temporary visibility modes. Both
 * constructors set the document, element, id and reference fields before calling Initialize, which
 * reads them through the properties. ViewOverride pairs one view with the override settings
 * captured for it.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace DorleLin.Common
{
    public class AugmentedElement
    {
        private bool isLink;
        private readonly Element elementInDoc;
        private Element elementInLink;
        private readonly ElementId elementId;
        private readonly Document document;
        private readonly Reference reference;

        private readonly List<ViewOverride> overSetBefore = new List<ViewOverride>();
        private int oldTopoOverrideTransparency;
        public Element DirectShape;

        /// <summary>
        /// Element.Id and the new Reference both read elementInDoc through the Element property, so
        /// elementInDoc must be assigned first.
        /// </summary>
        public AugmentedElement(Document document, Element El1)
        {
            this.document = document;
            elementInDoc = El1;
            elementId = Element.Id;
            reference = new Reference(Element);

            Initialize();
        }

        /// <summary>
        /// Doc returns the document field, so the document must be set before the reference is
        /// resolved to an element.
        /// </summary>
        public AugmentedElement(Document document, Reference reference)
        {
            this.document = document;
            elementInDoc = Doc.GetElement(reference);
            elementId = Element.Id;
            this.reference = reference;

            Initialize();
        }

        public bool IsLink
        {
            get => isLink;
            private set => isLink = value;
        }

        public Element Element => elementInDoc;
        public Element ElementInLink
        {
            get => elementInLink;
            private set => elementInLink = value;
        }
        public ElementId Id => elementId;
        public Document Doc => document;
        public Reference Reference => reference;
        public List<ViewOverride> OverSetBefore => overSetBefore;
        public int OldTopoOverrideTransparency 
        { 
            get => oldTopoOverrideTransparency; 
            set => oldTopoOverrideTransparency = value; 
        }

        private void Initialize()
        {
            // IsLink is set first because it decides whether ElementInLink is looked up; for any
            // other element ElementInLink stays null.
            IsLink = Element is RevitLinkInstance;

            if(IsLink)
            {
                ElementInLink = InteractionState.GetElementFromLink(Reference, Element);
            }

            GetViews().ForEach(GetOverSetBefore);
        }

        public bool IsTopo()
        {
            if(IsLink)
            {
                // For a link, the element is fetched again from the host document, and the
                // reference's LinkedElementId is then looked up in that instance's link document.
                return Doc.GetElement(Reference) is RevitLinkInstance linkInst && linkInst.GetLinkDocument().GetElement(Reference.LinkedElementId) is Autodesk.Revit.DB.Architecture.TopographySurface;
            }

            return Element is Autodesk.Revit.DB.Architecture.TopographySurface;
        }

        public bool IsFloorRoof()
        {
            return (Element is Floor) || (Element is RoofBase) || (Element is FootPrintRoof);
        }

        private List<View> GetViews()
        {
            FilteredElementCollector collector = new FilteredElementCollector(Doc);
            collector.OfClass(typeof(View));

            // Keeps only views that can be printed and that support temporary visibility modes.
            return collector.ToList()
                .Cast<View>()
                .Where(v => v.CanBePrinted)
                .Where(v => v.CanUseTemporaryVisibilityModes())
                .ToList();
        }

        private void GetOverSetBefore(View view)
        {
            // Captures the element's current overrides in this view; OverSetBefore is filled only
            // here, once, during construction.
            OverrideGraphicSettings ovr = view.GetElementOverrides(Id);
            ViewOverride viewOverride = new ViewOverride
            {
                View = view,
                OverrideGraphicSettings = ovr
            };

            OverSetBefore.Add(viewOverride);
        }
    }

    public class ViewOverride
    {
        private View view;
        private OverrideGraphicSettings overrideGraphicSettings;

        public View View
        {
            get => view;
            set => view = value;
        }

        public OverrideGraphicSettings OverrideGraphicSettings
        {
            get => overrideGraphicSettings;
            set => overrideGraphicSettings = value;
        }
    }
}
