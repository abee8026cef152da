namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
/// <summary>
/// Names are positional only; code that stores or compares these values depends on their declared
/// order.
/// </summary>
internal enum PartKind
{
	Kind0, Kind1, Kind2, Kind3,
	Kind4, Kind5, Kind6, Kind7,
}
