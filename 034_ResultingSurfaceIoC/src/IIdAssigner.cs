namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
internal interface IIdAssigner
{
  void Reset();
  /// <summary>
  /// Hands out ids for each part kind until Reset starts the numbering again.
  /// </summary>
  uint AssignId(PartKind kind);
}
