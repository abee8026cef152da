namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names

/// <summary>
/// The outline editor's pick (RequestController.ApplyEditLoop): idle, or dragging a picked edge or vertex.
/// </summary>
internal enum PickState2
{
    Idle,
    Dragging
}
