/// <summary>
/// The steps of a rotation session that the window asks the handler for: CloseTab is the rest state set before a
/// session starts, Pick the picking that the handler repeats between the other steps.
/// </summary>
public enum RotationAction
{
	CloseTab,
	Pick,
	Rotate,
	Undo,
	Redo,
	Accept,
	Reject
}
