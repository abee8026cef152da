namespace ResultingSurfaceIoC.Model; // 177 names this enum Model.EdgeStatus (034 held it as Excavation.PointContainment)

/// <summary>
/// Undefined is the first member, so it is the default value of an uninitialized field.
/// </summary>
internal enum EdgeStatus
{
  Undefined,
  Inside,
  Outside
}
