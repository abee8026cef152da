/*
 * Tracks one highlighted terrain preview chosen by picking references, and caches one
 * HighlightPreview per element id. AddReference toggles: picking an element whose preview is
 * already highlighted clears it and leaves nothing selected. Otherwise the previous highlight is
 * cleared and the new preview is highlighted at the given height. The selection queries and height
 * updates all act on that single current preview. Initialise must run before AddReference, since
 * it creates the cache.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PickedSelection : IProfileBuilder
{
    private Document m_currentDocument;

    private Dictionary<ElementId, HighlightPreview> m_highlightPreviews;
    private HighlightPreview currentEditor;

    public PickedSelection()
    {
    }

    public void Initialise(Document p_currentDocument)
    {
        m_currentDocument = p_currentDocument;
        m_highlightPreviews = new Dictionary<ElementId, HighlightPreview>();
        currentEditor = null;
    }

    public void AddReference(Reference p_reference, double p_height)
    {
        HighlightPreview editor = GetOrCreatePreview(p_reference);

        if (editor.GetHighlighted())
        {
            ClearPreview(editor);

            return;
        }

        SelectPreview(editor, p_height);
    }

    public void ClearSelection()
    {
        ClearPreview(currentEditor);
    }

    public bool HasSelection()
    {
        return !(currentEditor is null);
    }

    /// <summary>
    /// Either branch returns the current preview's active layers in a new list, or an empty list
    /// when nothing is selected.
    /// </summary>
    public IList<IProfilePoint> GetSelectedItems(bool p_useRounding)
    {
        if (p_useRounding)
        {
            HighlightPreview roundedPreview = currentEditor;

            if (roundedPreview != null)
            {
                return roundedPreview.GetActiveLayers()
                    .Select(p_profilePoint => p_profilePoint).ToList();
            }

            return new List<IProfilePoint>();
        }

        HighlightPreview preview = currentEditor;

        if (preview != null)
        {
            return preview.GetActiveLayers()
                .ToList();
        }

        return new List<IProfilePoint>();
    }

    /// <summary>
    /// Returns 0 when nothing is selected.
    /// </summary>
    public int GetSelectedCount()
    {
        return currentEditor?.GetActiveLayers()
            .Count ?? 0;
    }

    public void UpdateSelectedValue(double p_height)
    {
        currentEditor?.Update(p_height);
    }

    /// <summary>
    /// Clears the previous highlight before highlighting the new one, so this class keeps at most
    /// one preview highlighted at a time.
    /// </summary>
    private void SelectPreview(HighlightPreview p_editableTerrainElement, double p_height)
    {
        currentEditor?.ClearHighlight();

        p_editableTerrainElement.Highlight(p_height);

        currentEditor = p_editableTerrainElement;
    }

    /// <summary>
    /// Resets the current selection even when the argument is null.
    /// </summary>
    private void ClearPreview(HighlightPreview p_editableTerrainElement)
    {
        p_editableTerrainElement?.ClearHighlight();

        currentEditor = null;
    }

    private HighlightPreview GetOrCreatePreview(Reference p_reference)
    {
        HighlightPreview mVal = FindPreview(p_reference);

        if (mVal != null)
        {
            return mVal;
        }

        HighlightPreview editorInstance = CreatePreview(p_reference);

        return editorInstance;
    }

    /// <summary>
    /// Dictionary.Add would throw on a repeated id, but GetOrCreatePreview only calls this after
    /// FindPreview misses, so each id is added once.
    /// </summary>
    private HighlightPreview CreatePreview(Reference p_reference)
    {
        HighlightPreview editorInstance = new HighlightPreview(m_currentDocument, p_reference);

        m_highlightPreviews.Add(p_reference.ElementId, editorInstance);

        return editorInstance;
    }

    private HighlightPreview FindPreview(Reference p_reference)
    {
        if (!m_highlightPreviews.ContainsKey(p_reference.ElementId))
        {
            return null;
        }

        return m_highlightPreviews[p_reference.ElementId];
    }
}
