namespace Excavation;

/// <summary>
/// Undefined is the first member, so it is the default value of an uninitialized field.
/// </summary>
internal enum PointContainment
{
  Undefined,
  Inside,
  Outside
}
