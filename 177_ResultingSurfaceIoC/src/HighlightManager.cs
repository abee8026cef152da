/*
 * Tracks which Revit elements a surface tool has highlighted, and keeps one current element drawn
 * in a separate existing-surface style. Execute must run first: it binds the active document and
 * resets the wrapper cache, the highlighted list and the current element. ShowElements turns ids
 * into cached wrappers, made once per id by the factory. It then applies one of four modes, each
 * of which changes wrapper highlights and rewrites the highlighted list. ShowElement and Refresh
 * redraw the current element, and the settings' creation mode decides whether it is shown and
 * whether it counts among the reported ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class HighlightManager : IElementDisplay
{
    private readonly ElementFactoryBase elementFactory;

    private readonly HighlightSettings settings;

    private Document document;

    /// <summary>
    /// Cache keyed by id, so a repeated id always maps to the same wrapper instance.
    /// </summary>
    private Dictionary<ElementId, ElementWrapper> wrappers;

    private IList<ElementWrapper> highlighted;

    /// <summary>
    /// Element drawn with the existing-surface style; null when there is none.
    /// </summary>
    private ElementWrapper current;

    public HighlightManager(ElementFactoryBase factory, HighlightSettings highlightSettings)
    {
        elementFactory = factory;
        settings = highlightSettings;
    }

    /// <summary>
    /// Every other member reads fields that stay null until this runs. Calling it again drops the
    /// cache and the list without unhighlighting anything.
    /// </summary>
    public void Execute(UIApplication application)
    {
        document = application.ActiveUIDocument.Document;
        wrappers = new Dictionary<ElementId, ElementWrapper>();
        highlighted = new List<ElementWrapper>();
        current = null;
    }

    public void ShowElements(IList<ElementId> ids, HighlightMode mode)
    {
        IList<ElementWrapper> elements = GetWrappers(ids);
        switch (mode)
        {
            case HighlightMode.Unhighlight:
                Unhighlight(elements);
                break;
            case HighlightMode.HighlightNew:
                HighlightNew(elements);
                break;
            case HighlightMode.Invert:
                InvertHighlight(elements);
                break;
            case HighlightMode.AddToHighlighted:
                AddToHighlighted(elements);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
    }

    private void AddToHighlighted(IList<ElementWrapper> elements)
    {
        HighlightAll(elements);
        // Union keeps earlier entries first and drops repeats; for example, highlighted [A,B] plus
        // [B,C] gives [A,B,C].
        highlighted = highlighted.Union(elements).ToList();
    }

    private void InvertHighlight(IList<ElementWrapper> elements)
    {
        foreach (ElementWrapper item in elements)
        {
            if (item.IsHighlighted())
            {
                item.Unhighlight();
            }
            else
            {
                item.Highlight(SurfaceSource.Selection);
            }
        }
        // Merging and then filtering adds the items this call turned on and drops those it turned
        // off; for example, highlighted [A] inverted with [A,B] leaves [B].
        highlighted = highlighted.Union(elements).Where((ElementWrapper element) => element.IsHighlighted()).ToList();
    }

    private void HighlightNew(IList<ElementWrapper> elements)
    {
        Unhighlight(highlighted);
        HighlightAll(elements);
        // The caller's list itself becomes the highlighted list.
        highlighted = elements;
    }

    private void HighlightAll(IList<ElementWrapper> elements)
    {
        foreach (ElementWrapper item in elements)
        {
            if (!item.IsHighlighted())
            {
                item.Highlight(SurfaceSource.Selection);
            }
        }
    }

    private void Unhighlight(IList<ElementWrapper> elements)
    {
        foreach (ElementWrapper item in elements)
        {
            // The current element keeps its existing-surface highlight, but it is still removed
            // from the highlighted list below.
            if (item.IsHighlighted() && (current == null || item != current))
            {
                item.Unhighlight();
            }
        }
        highlighted = highlighted.Except(elements).ToList();
    }

    private IList<ElementWrapper> GetWrappers(IList<ElementId> ids)
    {
        return ids.Select(GetWrapper).ToList();
    }

    private ElementWrapper GetWrapper(ElementId id)
    {
        return FindWrapper(id) ?? CreateWrapper(id);
    }

    private ElementWrapper CreateWrapper(ElementId id)
    {
        ElementWrapper wrapper = elementFactory.Create(document, id);
        // Reached only after FindWrapper returned null, so the key is not already present.
        wrappers.Add(id, wrapper);
        return wrapper;
    }

    private ElementWrapper FindWrapper(ElementId id)
    {
        if (!wrappers.ContainsKey(id))
        {
            return null;
        }
        return wrappers[id];
    }

    public HashSet<ElementId> GetHighlightedIds()
    {
        // Unless existing elements are ignored, the current element is left out of the result.
        if (!settings.GetCreationMode().Equals(Model.CreationMode.IgnoreExisting))
        {
            return highlighted.Where(IsNotCurrent).Select((ElementWrapper element) => element.GetId()).ToHashSet();
        }
        return highlighted.Select((ElementWrapper element) => element.GetId()).ToHashSet();
    }

    public HashSet<ElementId> GetHighlightedIdsWithoutCurrent()
    {
        return highlighted.Where(IsNotCurrentElement).Select((ElementWrapper element) => element.GetId()).ToHashSet();
    }

    public void ClearCurrent()
    {
        current?.Unhighlight();
        current = null;
    }

    public void ShowElement(ElementId id)
    {
        current?.Unhighlight();
        // With no current element, Contains(null) is false and nothing is redrawn. A current
        // element that was also selected gets its selection style back.
        if (highlighted.Contains(current))
        {
            current?.Highlight(SurfaceSource.Selection);
        }
        // For InvalidElementId or IgnoreExisting, current keeps its previous value.
        if (!id.Equals(ElementId.InvalidElementId) && !settings.GetCreationMode().Equals(Model.CreationMode.IgnoreExisting))
        {
            ElementWrapper element = GetWrapper(id);
            // Clearing a selection highlight first lets the element switch to the existing-surface
            // style.
            if (element.IsHighlighted())
            {
                element.Unhighlight();
            }
            element.Highlight(SurfaceSource.ExistingSurface);
            current = element;
        }
    }

    public ElementId GetCurrentElementId()
    {
        return current?.GetId() ?? ElementId.InvalidElementId;
    }

    public void Refresh()
    {
        // With no current element this passes InvalidElementId, so the call only runs the restore
        // step above.
        ShowElement(GetCurrentElementId());
    }

    private bool IsNotCurrent(ElementWrapper element)
    {
        return !(element == current);
    }

    private bool IsNotCurrentElement(ElementWrapper element)
    {
        return !(element == current);
    }
}
