internal interface IIdAssigner
{
  void Reset();
  /// <summary>
  /// Hands out ids for each part kind until Reset starts the numbering again.
  /// </summary>
  uint AssignId(PartKind kind);
}
