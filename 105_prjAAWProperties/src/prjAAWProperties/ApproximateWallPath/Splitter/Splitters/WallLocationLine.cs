namespace prjAAWProperties.ApproximateWallPath.Splitter.Splitters
{
  /// <summary>
  /// The wall's location line as the host stores it (WALL_KEY_REF_PARAM): 0 and 1 are the wall and
  /// core centre lines, 2 and 4 the exterior faces, 3 and 5 the interior ones.
  /// </summary>
  public enum WallLocationLine
  {
    WallExtIndoor = 0,
    WallExtInIn = 1,
    WallExtOutdoor = 2,
    WallExtIndoorTopOnly = 3,
    WallExtInOut = 4,
    WallExtOutdoorTopOnly = 5
  }
}
