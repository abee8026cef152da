/*
 * Decides whether any of the given elements takes part in a solid cut, geometry join, void cut or
 * insert relation and, if one does, runs the cleanup service on the whole document once. Remove
 * stores the document in a field first, because the element lookup and the join query read it from
 * there. Ids that resolve to no element are dropped, and if no element remains, or none has such a
 * relation, nothing runs. The logger's timer is paused while cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed partial class ElementCutRemover : IElementRemover
{
    private readonly ICleanup cleanup;
    private readonly INewLogger logger;
    /// <summary>
    /// Set at the start of each Remove call and read by GetElements and GetJoinedElements; it is
    /// not cleared afterwards.
    /// </summary>
    private Document document;

    public ElementCutRemover(ICleanup cleanup, INewLogger logger)
    {
        this.cleanup = cleanup;
        this.logger = logger;
    }

    public void Remove(Document targetDocument, IList<ElementId> elementIds)
    {
        SetDocument(targetDocument);
        IList<Element> elements = GetElements(elementIds);
        if (!elements.Any())
        {
            return;
        }
        if (!AnyHasCuts(elements))
        {
            return;
        }
        RunCleanup();
    }

    private IList<Element> GetElements(IList<ElementId> elementIds)
    {
        // document.GetElement gives null for ids that no longer name an element, and the cached
        // predicate drops those nulls. The delegate is created on first use and kept in a static
        // field for later calls.
        return elementIds
            .Select<ElementId, Element>(document.GetElement)
            .Where(ElementPredicateCache.HasDependentsPredicate ?? (ElementPredicateCache.HasDependentsPredicate = new Func<Element, bool>(ElementPredicateCache.Instance.IsValidElement)))
            .ToList();
    }

    private void RunCleanup()
    {
        try
        {
            logger.StopTimer();
            cleanup.Cleanup(document);
        }
        finally
        {
            // Runs in finally so the timer resumes even when cleanup throws.
            logger.ContinueTimer();
        }
    }

    private void SetDocument(Document targetDocument)
    {
        document = targetDocument;
    }

    private bool AnyHasCuts(IList<Element> elements)
    {
        return elements.Any(HasCuts);
    }

    private bool HasCuts(Element element)
    {
        // The checks short-circuit from left to right, so a later query runs only when the earlier
        // ones find nothing. A single hit on any one element is enough to trigger cleanup.
        return GetCuttingSolids(element).Any()
            || GetJoinedElements(element).Any()
            || GetCuttingVoids(element).Any()
            || GetInserts(element).Any();
    }

    private IList<ElementId> GetInserts(Element element)
    {
        HostObject host = element as HostObject;
        if (host == null)
        {
            return new List<ElementId>();
        }
        // Of the four flags, only the fourth is true. Cutting void instances are removed from this
        // list because GetCuttingVoids already reports them.
        IList<ElementId> inserts = host.FindInserts(false, false, false, true);
        ICollection<ElementId> voids = InstanceVoidCutUtils.GetCuttingVoidInstances(element);
        return inserts.Except(voids).ToList();
    }

    private IList<ElementId> GetCuttingVoids(Element element)
    {
        return InstanceVoidCutUtils.GetCuttingVoidInstances(element).ToList();
    }

    private IList<ElementId> GetJoinedElements(Element element)
    {
        return JoinGeometryUtils.GetJoinedElements(document, element).ToList();
    }

    private IList<ElementId> GetCuttingSolids(Element element)
    {
        if (!SolidSolidCutUtils.IsAllowedForSolidCut(element))
        {
            return new List<ElementId>();
        }
        if (!SolidSolidCutUtils.IsElementFromAppropriateContext(element))
        {
            return new List<ElementId>();
        }
        return SolidSolidCutUtils.GetCuttingSolids(element).ToList();
    }

    [Serializable]
    private sealed partial class ElementPredicateCache
    {
        public static Func<Element, bool> HasDependentsPredicate;
        public static readonly ElementPredicateCache Instance = new ElementPredicateCache();

        public ElementPredicateCache()
        {
        }

        /// <summary>An id that still names an element of the document.</summary>
        public bool IsValidElement(Element element) => element != null;
    }
}
