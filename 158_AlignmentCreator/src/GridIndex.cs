/// <summary>
/// An immutable pair holding an alignment count as Row and a profile count as Column, which can be
/// deconstructed into two integers or formatted as readable text.
/// </summary>
internal readonly struct GridIndex
{
  public readonly int Row;
  public readonly int Column;

  public GridIndex(int alignmentLength, int profilesLength)
  {
    // Assign the parameters to the corresponding read-only fields
    Row = alignmentLength;
    Column = profilesLength;
  }


  /// <summary>
  /// Outputs Row first and then Column, so var (a, p) = index gives the alignment count in a.
  /// </summary>
  public void Deconstruct(out int alignmentSegmentsLength, out int profileSegmentsLength)
  {
    alignmentSegmentsLength = Row;
    profileSegmentsLength = Column;
  }

  public override string ToString()
  {
    // Gives text such as "( Alignment = 3, Profile = 5 ) ", with a trailing space.
    string returnString = string.Format(
                      "( Alignment = {0:0}, Profile = {1:0} ) ",
                      Row,
                      Column);

    return returnString;
  }
}
