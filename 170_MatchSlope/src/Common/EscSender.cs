/*
 * Records where an Escape or close came from; SelectionView turns User into Close.
 */
namespace MatchSlope.Common
{
  public enum EscSender
  {
    Cancel = 0,
    Apply = 1,
    User = 2,
    Close = 3
  }
}
