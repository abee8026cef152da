namespace AlignToSurface.Entities.SelectedElement;

/// <summary>
/// What a pick names: an element of the model, a topography surface of the model, or an element of a linked model.
/// </summary>
public enum SelectionKind
{
    RealTopography,
    FamilyTopography,
    RevitLinkTopography
}
