/// <summary>
/// Two small contracts: an origin check, and a distance value that may be numeric and convertible
/// to feet.
/// </summary>
internal interface IOriginChecker
{
  void CheckOrigins();
}

internal interface IDistanceValue
{
  bool IsNumeric();
  double AsFoot();
}
