namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
internal enum SelectionMode
{
	Selection,
	ExistingSurface,
}
/// <summary>
/// SucceedWithClause means success with a condition attached, distinct from plain success.
/// </summary>
internal enum ProcessOutcome
{
	Succeed,
	NotSucceed,
	SucceedWithClause,
}
internal enum OrdinalPosition
{
	First,
	Second,
	Third,
	Fourth,
}
internal enum ImportSource
{
	Entities,
	Blocks,
}
internal enum SideKind
{
	Undefined,
	Left,
	Right,
}
internal enum ContourEngine
{
	EnvContour,
	Clipper,
}
/// <summary>
/// Values describe how the new ids combine with what is already highlighted.
/// </summary>
internal enum HighlightMode
{
	Unhighlight,
	HighlightNew,
	Invert,
	AddToHighlighted,
}
