/*
 * Keeps sketch element views with a visibility flag, a selected view and change callbacks; it
 * starts with an empty list.
 */
using System;
using System.Collections.Generic;

internal sealed class ElementVisualList
{
    private IList<SketchElementView> m_views;
    private bool m_isVisible;
    private SketchElementView m_selected;
    private Action m_onChanged;
    private Action<bool> m_onVisibilityChanged;

    public ElementVisualList()
    {
        m_views = new List<SketchElementView>();
    }
}
