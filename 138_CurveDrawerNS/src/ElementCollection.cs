/*
 * Keeps a list of RadialAnnotation objects with one selected entry and a visibility flag, and
 * raises events when the selection or the visibility changes.
 */
using System;
using System.Collections.Generic;

internal sealed class ElementCollection
{
    private IList<RadialAnnotation> _annotations;
    private bool _isVisible;
    private RadialAnnotation _selectedAnnotation;

    public event Action SelectionChanged;
    public event Action<bool> VisibilityChanged;

    public ElementCollection()
    {
        // The list starts empty, not null. _isVisible starts false and _selectedAnnotation starts
        // null.
        _annotations = new List<RadialAnnotation>();
    }
}
